// Stand-in for the program's Rendazo.Utils library (outside code, not in this repository): property-change base,
// period arithmetic, logging and the busy state, written from the module's calls.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Rendazo.Utils.Classes.BaseClasses
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A null name announces a change of every property.</summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(object sender, string propertyName)
        {
            PropertyChanged?.Invoke(sender ?? this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Rendazo.Utils.Classes
{
    public enum PeriodType
    {
        Day,
        Week,
        Month,
        _5WeeksMonth,
        _38Days,
        Quarter,
        Half
    }

    public static class DateUtils
    {
        /// <summary>The fixed Monday from which the 35- and 38-day periods are counted.</summary>
        private static readonly DateTime FixedPeriodOrigin = new DateTime(2001, 1, 1);

        public static DateTime GetMinDate(DateTime first, DateTime second) => first < second ? first : second;

        public static DateTime GetMaxDate(DateTime first, DateTime second) => first > second ? first : second;

        public static DateTime GetPeriodStart(PeriodType periodType, DateTime date)
        {
            date = date.Date;
            switch (periodType)
            {
                case PeriodType.Day:
                    return date;
                case PeriodType.Week:
                    return date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                case PeriodType.Month:
                    return new DateTime(date.Year, date.Month, 1);
                case PeriodType.Quarter:
                    return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
                case PeriodType.Half:
                    return new DateTime(date.Year, date.Month <= 6 ? 1 : 7, 1);
                default:
                    var length = FixedLength(periodType);
                    var days = (int)(date - FixedPeriodOrigin).TotalDays;
                    var index = (int)Math.Floor(days / (double)length);
                    return FixedPeriodOrigin.AddDays(index * length);
            }
        }

        public static DateTime GetNextPeriodStart(PeriodType periodType, DateTime date)
        {
            var start = GetPeriodStart(periodType, date);
            switch (periodType)
            {
                case PeriodType.Day:
                    return start.AddDays(1);
                case PeriodType.Week:
                    return start.AddDays(7);
                case PeriodType.Month:
                    return start.AddMonths(1);
                case PeriodType.Quarter:
                    return start.AddMonths(3);
                case PeriodType.Half:
                    return start.AddMonths(6);
                default:
                    return start.AddDays(FixedLength(periodType));
            }
        }

        /// <summary>The last day of the period that holds the date.</summary>
        public static DateTime GetPeriodEnd(PeriodType periodType, DateTime date) => GetNextPeriodStart(periodType, date).AddDays(-1);

        public static string GetPeriodString(PeriodType periodType, DateTime date)
        {
            var start = GetPeriodStart(periodType, date);
            var culture = CultureInfo.GetCultureInfo("de-DE");
            switch (periodType)
            {
                case PeriodType.Week:
                    // The ISO week belongs to the year of its Thursday.
                    var thursday = start.AddDays(3);
                    var week = culture.Calendar.GetWeekOfYear(thursday, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                    return string.Format(culture, "KW {0} {1}", week, thursday.Year);
                case PeriodType.Month:
                    return start.ToString("MM.yyyy", culture);
                case PeriodType.Quarter:
                    return string.Format(culture, "Q{0} {1}", (start.Month - 1) / 3 + 1, start.Year);
                case PeriodType.Half:
                    return string.Format(culture, "{0}. Hj. {1}", start.Month <= 6 ? 1 : 2, start.Year);
                case PeriodType.Day:
                    return start.ToString("dd.MM.yyyy", culture);
                default:
                    return string.Format(culture, "{0:dd.MM.yyyy} - {1:dd.MM.yyyy}", start, GetPeriodEnd(periodType, start));
            }
        }

        private static int FixedLength(PeriodType periodType)
        {
            switch (periodType)
            {
                case PeriodType._5WeeksMonth:
                    return 35;
                case PeriodType._38Days:
                    return 38;
                default:
                    throw new ArgumentOutOfRangeException(nameof(periodType));
            }
        }
    }

    public static class DefaultLogging
    {
        public static void Log(Exception exception)
        {
            Trace.WriteLine(exception);
        }
    }
}

namespace Rendazo.Utils.Interfaces
{
    public enum BusyState
    {
        Default
    }

    public interface IBusyStateProvider
    {
        void Push(BusyState state);

        void Pop(BusyState state, string caller);
    }

    /// <summary>Counts the pushes that are not yet popped; the program is busy while any are open.</summary>
    public class BusyStateProvider : IBusyStateProvider
    {
        private int _count;

        public void Push(BusyState state) => _count++;

        public void Pop(BusyState state, string caller) => _count = Math.Max(0, _count - 1);
    }
}
