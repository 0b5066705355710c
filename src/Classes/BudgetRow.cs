/*
 * Pairs a Budget with one BudgetColumnValue for each value column of the grid. The row also stores
 * the period type derived from the budget's interval. The extension method below maps each
 * BudgetIntervall to that PeriodType.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes
{
    [DebuggerDisplay("BudgetRow: {Budget.Bezeichnung} {ColumnValues.Count} Spalten")]
    public class BudgetRow
    {
        public Budget Budget { get; private set; }

        public BudgetRow(Budget budget, int countValueColumns)
        {
            Budget = budget;
            // The mapping throws for intervals it does not list, so such a budget cannot be turned
            // into a row.
            PeriodType = budget.IntervallEnum.MapIntervallToPeriodType();

            ColumnValues = new List<BudgetColumnValue>();
            // Values are indexed 0 to countValueColumns - 1, matching their list position. A count
            // of zero or less leaves the list empty.
            for (var i = 0; i < countValueColumns; i++)
            {
                ColumnValues.Add(new BudgetColumnValue
                {
                    Index = i
                });
            }
        }

        public List<BudgetColumnValue> ColumnValues { get; private set; }

        public PeriodType PeriodType { get; private set; }
    }

    public static class PeriodTypeMapper
    {
        /// <summary>
        /// Each listed interval maps to exactly one period type. Two examples: alle6Wochen gives
        /// _38Days and igegAllgemeinBudget gives _5WeeksMonth.
        /// </summary>
        public static PeriodType MapIntervallToPeriodType(this BudgetIntervall intervall)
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

            // Reached for any interval not handled in the switch.
            throw new System.ArgumentOutOfRangeException("intervall");
        }
    }
}
