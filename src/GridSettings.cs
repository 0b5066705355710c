/*
 * Defines the eleven columns of the budget grid and turns the old single-column sort keys into
 * per-column sort settings. InitColumns creates each GridSettingItemV2 with a caption, a flag and
 * a position, then adds them to Columns in that same position order, 0 through 10.
 * ReadOldSortSettings reads the old SortName and SortDirection keys, deletes them, and applies
 * their sort to one matching column. It relies on Columns already holding these items, because it
 * searches that list.
 */
using Rendazo.MeinGeld.Services.Base.Consts;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Configurations;
using System.Linq;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung
{
    public class GridSettings : SettingsBaseV2
    {
        #region ctor

        public GridSettings() : base("Budgetverwaltung")
        {
        }

        public GridSettingItemV2 Bezeichnung { get; private set; }

        public GridSettingItemV2 Beschreibung { get; private set; }

        public GridSettingItemV2 Budgetart { get; private set; }

        public GridSettingItemV2 Intervall { get; private set; }

        public GridSettingItemV2 BudgetiertIntervall { get; private set; }

        public GridSettingItemV2 Budgetiert { get; private set; }
        
        public GridSettingItemV2 Gebucht { get; private set; }

        public GridSettingItemV2 Differenz { get; private set; }

        public GridSettingItemV2 Verrechnen { get; private set; }

        public GridSettingItemV2 MitUnterkategorien { get; private set; }

        public GridSettingItemV2 Ueberschreiten { get; private set; }
        #endregion

        protected override void InitColumns()
        {
            // Bezeichnung is the only column with a default sort, index 0 ascending.
            Bezeichnung = new GridSettingItemV2("Bezeichnung", true, 0)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Bezeichnung,
                DefaultSortIndex = 0,
                DefaultSortOrder = DevExpress.Data.ColumnSortOrder.Ascending
            };
            Beschreibung = new GridSettingItemV2("Beschreibung", true, 1)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Beschreibung
            };
            Budgetart = new GridSettingItemV2("Budgetart", true, 2)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Budgetart
            };
            Intervall = new GridSettingItemV2("Intervall", true, 3)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Intervall
            };

            // Note that the caption "Budgetiert" belongs to BudgetiertIntervall, while the
            // Budgetiert column is captioned "Anteilig auf Zeitraum". This is the only column with
            // CanSort set to false.
            BudgetiertIntervall = new GridSettingItemV2("Budgetiert", true, 4)
            {
                CanSort = false,
                ColumnId = BudgetColumnConsts.BudgetiertIntervall
            };
            Budgetiert = new GridSettingItemV2("Anteilig auf Zeitraum", true, 5)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Budgetiert
            };
            Gebucht = new GridSettingItemV2("Gebucht", true, 6)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Gebucht
            };
            Differenz = new GridSettingItemV2("Differenz", true, 7)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Differenz
            };

            // From here on, the three columns pass false as the flag; all earlier columns pass
            // true.
            Verrechnen = new GridSettingItemV2("+/- verrechnen", false, 8)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Verrechnen
            };
            MitUnterkategorien = new GridSettingItemV2("inkl. Unterkategorien", false, 9)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.MitUnterkategorien
            };
            Ueberschreiten = new GridSettingItemV2("Budget überschreiten", false, 10)
            {
                CanSort = true,
                ColumnId = BudgetColumnConsts.Ueberschreiten
            };


            // The order of the Add calls matches the third constructor argument, so each column's
            // position number and its index in Columns are the same.
            Columns.Add(Bezeichnung);
            Columns.Add(Beschreibung);
            Columns.Add(Budgetart);
            Columns.Add(Intervall);
            Columns.Add(BudgetiertIntervall);
            Columns.Add(Budgetiert);
            Columns.Add(Gebucht);
            Columns.Add(Differenz);
            Columns.Add(Verrechnen);
            Columns.Add(MitUnterkategorien);
            Columns.Add(Ueberschreiten);
        }

        /// <summary>
        /// Both old values are read before their keys are removed, because after removal the
        /// getters would only return the defaults "Bezeichnung" and Ascending.
        /// </summary>
        protected override void ReadOldSortSettings()
        {
            var sortName = Config.GetStringProperty(Module, "SortName", "Bezeichnung");
            var sortDirection = Config.GetIntProperty(Module, "SortDirection", (int)GridSortDirection.Ascending);

            Config.RemoveProperty(Config.Scope.Current, Module, "SortName");
            Config.RemoveProperty(Config.Scope.Current, Module, "SortDirection");

            // If no column's PropertyName matches the stored name, the code falls back to the
            // Bezeichnung column by ColumnId, so an unknown or renamed column still gives a
            // defined sort.
            var column = Columns.FirstOrDefault(c => c.PropertyName == sortName) ?? Columns.FirstOrDefault(c => c.ColumnId == BudgetColumnConsts.Bezeichnung);

            if (column != null)
            {
                // The sort order is cleared first, so the chosen column ends up as the single sort
                // at index 0.
                ResetSortOrder();

                column.SortIndex = 0;
                // Any stored direction other than the Ascending int maps to Descending. For
                // example, stored "Gebucht" with the Descending value gives the Gebucht column
                // index 0 descending, if its PropertyName matches.
                column.SortOrder = sortDirection == (int) GridSortDirection.Ascending ? DevExpress.Data.ColumnSortOrder.Ascending : DevExpress.Data.ColumnSortOrder.Descending;
            }
        }
    }
}
