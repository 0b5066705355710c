// Stand-in for the program's budget calculation (outside code, not in this repository): the budgets with their
// target (Soll) from the dated limit rows and their actual (Ist) from the bookings of their categories, on the
// default unit of work; and the start and end of a budget interval.
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes;

namespace Rendazo.MeinGeld.Services.BudgetHelper
{
    public class BudgetModel : IDisposable
    {
        private readonly IUnitOfWork _unitOfWork;
        private bool _einmalbetraege = true;

        public BudgetModel()
        {
            _unitOfWork = DataProviderContainer.DefaultUnitOfWork;
            Kategorien = _unitOfWork.GetActiveEntities<Kategorie>();
            Details = _unitOfWork.GetActiveEntities<BudgetDetail>();
            Zuordnungen = _unitOfWork.GetActiveEntities<BudgetZuordnung>();
            _unitOfWork.Saved += OnSaved;
        }

        /// <summary>Raised after each save of the unit of work.</summary>
        public event EventHandler DataChanged;

        public IActiveEntities<Kategorie> Kategorien { get; }
        public IActiveEntities<BudgetDetail> Details { get; }
        public IActiveEntities<BudgetZuordnung> Zuordnungen { get; }

        public DateTime DateFirstBuchung => Buchungen.Select(b => b.Buchungsdatum.Date).DefaultIfEmpty(DateUtil.Today).Min();

        public DateTime DateLastBuchung => Buchungen.Select(b => b.Buchungsdatum.Date).DefaultIfEmpty(DateUtil.Today).Max();

        private IEnumerable<Buchung> Buchungen => _unitOfWork.GetRepository<Buchung>();

        /// <summary>Whether another budget bears the name, case ignored.</summary>
        public bool Exist(string name)
        {
            return Exist(name, 0);
        }

        public bool Exist(string name, int budgetId)
        {
            return _unitOfWork.GetRepository<Budget>().Any(b => b.BudgetID != budgetId && string.Equals(b.Bezeichnung, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The budgets the filter lets through, each with its figures for the period (a missing period or bound is
        /// the first or last booking). The filter is kept: one-off bookings count only while it holds Einmalbetraege.
        /// </summary>
        public IEnumerable<Budget> GetCalculatedCollection(Zeitraum zeitraum, IEnumerable<BudgetFilterEnum> filter)
        {
            var filterItems = filter.ToList();
            _einmalbetraege = filterItems.Contains(BudgetFilterEnum.Einmalbetraege);
            var von = zeitraum?.CalcVon ?? DateFirstBuchung;
            var bis = zeitraum?.CalcBis ?? DateLastBuchung;
            var buchungen = FilterBuchungen(von, bis);

            var result = new List<Budget>();
            foreach (var budget in _unitOfWork.GetRepository<Budget>())
            {
                if (budget.TypEnum == BudgetTyp.Einnahme && !filterItems.Contains(BudgetFilterEnum.Einnahmen)
                    || budget.TypEnum == BudgetTyp.Ausgabe && !filterItems.Contains(BudgetFilterEnum.Ausgaben))
                    continue;

                var limits = LimitRows(budget);
                if (filterItems.Contains(BudgetFilterEnum.NurAktivenZeitraum) && !limits.Any(d => d.StartDatum.Value.Date <= bis.Date))
                    continue;

                budget.BudgetiertIntervall = limits.LastOrDefault(d => d.StartDatum.Value.Date <= bis.Date)?.Betrag ?? 0;
                budget.Budgetiert = CalcBudgetiert(budget, true, bis, von);
                budget.Gebucht = CalcGebuchtAsDecimal(budget, buchungen, new List<Buchung>());
                budget.Differenz = budget.GetDifferenz(budget.Gebucht, budget.Budgetiert);
                budget.MitUnterkategorien = budget.BudgetZuordnungSet.Any(z => z.MitUnterkategorien == true);

                if (filterItems.Contains(BudgetFilterEnum.NurVerfehlt) && !Verfehlt(budget, budget.Differenz))
                    continue;
                result.Add(budget);
            }

            return result;
        }

        public List<Buchung> FilterBuchungen(DateTime von, DateTime bis)
        {
            return FilterBuchungen(Buchungen.OrderBy(b => b.Buchungsdatum), von, bis);
        }

        public List<Buchung> FilterBuchungen(IEnumerable<Buchung> buchungen, DateTime von, DateTime bis)
        {
            return buchungen.Where(b => b.Buchungsdatum.Date >= von.Date && b.Buchungsdatum.Date <= bis.Date).ToList();
        }

        /// <summary>
        /// The target from von to bis: on each day the Limit row in force (the last one started) gives the amount of
        /// its interval. Anteilig, each day gets its share of the interval's days; otherwise each interval that
        /// starts in the range counts whole.
        /// </summary>
        public decimal CalcBudgetiert(Budget budget, bool anteilig, DateTime bis, DateTime von)
        {
            var limits = LimitRows(budget);
            var result = 0m;
            for (var tag = von.Date; tag <= bis.Date; tag = tag.AddDays(1))
            {
                var row = limits.LastOrDefault(d => d.StartDatum.Value.Date <= tag);
                if (row == null)
                    continue;
                var start = BudgetIntervallHelper.GetFirstOfIntervall(tag, budget.IntervallEnum, row.StartDatum);
                var end = BudgetIntervallHelper.GetEndOfIntervall(tag, budget.IntervallEnum, row.StartDatum);
                if (anteilig)
                    result += row.Betrag.GetValueOrDefault() / ((end - start).Days + 1);
                else if (start == tag)
                    result += row.Betrag.GetValueOrDefault();
            }

            return Math.Round(result, 2);
        }

        /// <summary>
        /// The sum of the bookings of the budget's categories (and their subcategories where the assignment says so):
        /// only those of the budget's own sign unless EinAusVerrechnen, one-off ones only while the last filter holds
        /// Einmalbetraege. The counted bookings are added to selected.
        /// </summary>
        public decimal CalcGebuchtAsDecimal(Budget budget, IEnumerable<Buchung> buchungen, List<Buchung> selected)
        {
            var kategorien = Kategorien.ToList();
            var ids = new HashSet<int>();
            foreach (var zuordnung in budget.BudgetZuordnungSet.Where(z => z.KategorieID.HasValue))
            {
                AddKategorie(zuordnung.KategorieID.Value, zuordnung.MitUnterkategorien == true, kategorien, ids);
            }

            var verrechnen = budget.EinAusVerrechnen == true;
            var counted = buchungen.Where(b => b.KategorieID.HasValue && ids.Contains(b.KategorieID.Value)
                                               && (_einmalbetraege || !b.Einmalig)
                                               && (verrechnen || budget.TypEnum != BudgetTyp.Einnahme || b.Betrag > 0)
                                               && (verrechnen || budget.TypEnum != BudgetTyp.Ausgabe || b.Betrag < 0)).ToList();
            selected.AddRange(counted);
            return counted.Sum(b => b.Betrag);
        }

        /// <summary>Whether the budget lies inside the period: its first Limit row starts on or after the period's start; a period without a start holds every budget.</summary>
        public bool IsBudgetKomplettInZeitraum(Budget budget, Zeitraum zeitraum)
        {
            var von = zeitraum?.CalcVon;
            var first = LimitRows(budget).FirstOrDefault();
            return von == null || first != null && first.StartDatum.Value.Date >= von.Value.Date;
        }

        public bool Verfehlt(Budget budget, decimal differenz)
        {
            return differenz < 0 && budget.UeberschreitenIsGruen != true;
        }

        /// <summary>Deletes the budgets with their rows and assignments; true when there was any.</summary>
        public bool Delete(IEnumerable<Budget> budgets)
        {
            var list = budgets.ToList();
            foreach (var budget in list)
            {
                budget.BudgetDetailSet.ToList().ForEach(Details.Delete);
                budget.BudgetZuordnungSet.ToList().ForEach(Zuordnungen.Delete);
                _unitOfWork.Delete(budget);
            }

            return list.Any();
        }

        private static void AddKategorie(int id, bool mitUnterkategorien, List<Kategorie> kategorien, HashSet<int> ids)
        {
            ids.Add(id);
            if (!mitUnterkategorien)
                return;
            foreach (var child in kategorien.Where(k => k.ParentKategorieID == id))
            {
                AddKategorie(child.KategorieID, true, kategorien, ids);
            }
        }

        private static List<BudgetDetail> LimitRows(Budget budget)
        {
            return budget.BudgetDetailSet.Where(d => d.Typ == (int)BudgetDetailTyp.Limit && d.StartDatum.HasValue).OrderBy(d => d.StartDatum).ToList();
        }

        private void OnSaved(object sender, EventArgs e)
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _unitOfWork.Saved -= OnSaved;
        }
    }

    /// <summary>
    /// The period of a budget interval, paired as the budget module pairs them: alle24Wochen is the half-year,
    /// alleHalbeJahre the quarter, alle6Wochen 38 days, igegAllgemeinBudget 35 days.
    /// </summary>
    public static class BudgetIntervallHelper
    {
        public static DateTime GetFirstOfIntervall(DateTime date, BudgetIntervall intervall, DateTime? lastStart)
        {
            var periodType = ToPeriodType(intervall);
            var length = FixedLength(periodType);
            if (length > 0 && lastStart.HasValue)
            {
                var days = (date.Date - lastStart.Value.Date).Days;
                return lastStart.Value.Date.AddDays((int)Math.Floor(days / (double)length) * length);
            }

            return DateUtils.GetPeriodStart(periodType, date);
        }

        /// <summary>The last day of the interval.</summary>
        public static DateTime GetEndOfIntervall(DateTime date, BudgetIntervall intervall, DateTime? lastStart)
        {
            var periodType = ToPeriodType(intervall);
            var length = FixedLength(periodType);
            if (length > 0 && lastStart.HasValue)
                return GetFirstOfIntervall(date, intervall, lastStart).AddDays(length - 1);

            return DateUtils.GetPeriodEnd(periodType, date);
        }

        private static int FixedLength(PeriodType periodType)
        {
            return periodType == PeriodType._38Days ? 38 : periodType == PeriodType._5WeeksMonth ? 35 : 0;
        }

        private static PeriodType ToPeriodType(BudgetIntervall intervall)
        {
            switch (intervall)
            {
                case BudgetIntervall.alle24Wochen:
                    return PeriodType.Half;
                case BudgetIntervall.alleHalbeJahre:
                    return PeriodType.Quarter;
                case BudgetIntervall.alle6Wochen:
                    return PeriodType._38Days;
                case BudgetIntervall.monatlich:
                    return PeriodType.Month;
                case BudgetIntervall.woechentlich:
                    return PeriodType.Week;
                case BudgetIntervall.taeglich:
                    return PeriodType.Day;
                case BudgetIntervall.igegAllgemeinBudget:
                    return PeriodType._5WeeksMonth;
            }

            throw new ArgumentOutOfRangeException(nameof(intervall));
        }
    }
}
