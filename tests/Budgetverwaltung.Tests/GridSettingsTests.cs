/*
 * Builds GridSettings for the overview against what Config holds and checks which columns sort,
 * each written as "PropertyName SortIndex SortOrder", along with the headers. To trigger the
 * migration, the old SortName and SortDirection keys are written into the Current scope before
 * construction.
 */
using System;
using System.Linq;
using DevExpress.Data;
using Rendazo.MeinGeld.Modules.Budgetverwaltung;
using Rendazo.MeinGeld.Services.Configurations;
using Xunit;

namespace Budgetverwaltung.Tests
{
    /// <summary>The overview's column layout (job 12): its sort and the migration of the old sort settings.</summary>
    public class GridSettingsTests : IDisposable
    {
        private const string Module = "Budgetverwaltung";
        private readonly TestData _data = new TestData();

        public void Dispose() => _data.Dispose();

        /// <summary>
        /// Joining each sorted column into one string lets a whole sort layout be compared in one
        /// assertion, for example "Bezeichnung 0 Ascending".
        /// </summary>
        private static string[] Sorted(GridSettings settings) =>
            settings.Columns.Where(c => c.SortOrder != ColumnSortOrder.None).Select(c => c.PropertyName + " " + c.SortIndex + " " + c.SortOrder).ToArray();

        [Fact]
        public void WithoutStoredSettingsSortsByBezeichnung()
        {
            var settings = new GridSettings();

            Assert.Equal(new[] { "Bezeichnung 0 Ascending" }, Sorted(settings));
            Assert.Equal(new[] { "Bezeichnung", "Beschreibung", "Budgetart", "Intervall", "Budgetiert", "Anteilig auf Zeitraum", "Gebucht", "Differenz" },
                settings.GetColumnSettings().Select(c => c.Header));
        }

        [Fact]
        public void OldSortSettingsAreMigratedRemovedAndTheLayoutStored()
        {
            Config.SetProperty(Config.Scope.Current, Module, "SortName", "Gebucht");
            // A stored direction of 1 comes back as Descending in the assertions below.
            Config.SetProperty(Config.Scope.Current, Module, "SortDirection", 1);

            var settings = new GridSettings();
            Assert.Equal(new[] { "Gebucht 0 Descending" }, Sorted(settings));
            // The migration deletes both old keys when GridSettings is built, before anything is
            // saved.
            Assert.Null(Config.GetStringProperty(Module, "SortName", null));
            Assert.Null(Config.GetStringProperty(Module, "SortDirection", null));

            // Saving writes the new layout, so a GridSettings built after the old keys are gone
            // still finds the Gebucht sort.
            settings.CheckSaveSettings();
            Assert.Equal(new[] { "Gebucht 0 Descending" }, Sorted(new GridSettings()));
        }

        [Fact]
        public void UnknownOldSortNameFallsBackToBezeichnung()
        {
            Config.SetProperty(Config.Scope.Current, Module, "SortName", "Gibtsnicht");
            Config.SetProperty(Config.Scope.Current, Module, "SortDirection", 1);

            // The unknown name falls back to Bezeichnung, but the stored direction is still
            // honoured.
            Assert.Equal(new[] { "Bezeichnung 0 Descending" }, Sorted(new GridSettings()));
        }
    }
}
