/*
 * Holds one cell of a budget row: the target (Soll) and actual (Ist) amounts, display flags, a
 * marker for a missed budget and the bookings behind the cell. ToString turns these into the text
 * shown in the cell.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes
{
    [DebuggerDisplay("BudgetColumnValue {Index}: Soll {Soll}, Ist {Ist}, SB {ShowBorder}, SI {ShowIst}, SS {ShowSoll}")]
    public class BudgetColumnValue
    {
        public BudgetColumnValue()
        {
            // ShowBorder starts on, while ShowSoll and ShowIst start off, so a fresh value prints
            // as an empty string.
            ShowBorder = true;
        }

        public decimal Soll { get; set; }
        public decimal Ist { get; set; }
        /// <summary>
        /// Zeigt den Rand um die Soll Ist Angabe an
        /// </summary>
        public bool ShowBorder { get; set; }
        public bool ShowSoll { get; set; }
        public bool ShowIst { get; set; }
        /// <summary>
        /// Zeigt an, ob das Budget für den Zeitraum verfehlt wurde
        /// </summary>
        public bool Verfehlt { get; set; }
        public int Index { get; set; }

        public List<Buchung> Buchungen { get; set; }

        public string Bezeichnung { get; set; }

        /// <summary>
        /// True as soon as either side is shown, so ToString writes the separator even when only
        /// one amount appears.
        /// </summary>
        public bool ShowSollIstBorder
        {
            get { return ShowSoll || ShowIst; }
        }

        public BudgetColumnValue ValueColumn { get; set; }

        /// <summary>
        /// A non-empty Bezeichnung replaces the amounts. Otherwise the text is built as Soll,
        /// separator, Ist, each formatted with two decimals in the current culture. With Soll 12.5
        /// and only ShowSoll set, the result is the formatted 12.50 followed by " | ". With only
        /// ShowIst set, it starts with " | ".
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Bezeichnung))
            {
                return Bezeichnung;
            }

            var result = string.Empty;
            if (ShowSoll)
            {
                result += Soll.ToString("N2", CultureInfo.CurrentCulture);
            }

            if (ShowSollIstBorder)
            {
                result += " | ";
            }

            if (ShowIst)
            {
                result += Ist.ToString("N2", CultureInfo.CurrentCulture);
            }

            return result;
        }
    }
}
