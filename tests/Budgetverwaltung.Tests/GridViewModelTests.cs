/*
 * Seeds a small set of 2025 categories, bookings, budgets and limits, then builds
 * BudgetGridViewModel on the TestData database. Each test drives it through FilterItemsSource,
 * IsActive, ColumnFocused and column widths, checking the columns, the row order, Soll and Ist per
 * cell, and the drill-down grid below the table. Every instance gets fresh data. The only state
 * shared across tests is the static Geoeffnet list, filled by handlers registered once on the
 * program's static commands, so a test clears it before relying on its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Modules.Budgetverwaltung;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.PocoEntities;
using Xunit;
using static Budgetverwaltung.Tests.TestData;

namespace Budgetverwaltung.Tests
{
    /// <summary>The cashflow table (jobs 9, 10, 11) on a year of bookings from 10 January to 20 June.</summary>
    public class GridViewModelTests : IDisposable
    {
        /// <summary>
        /// The period runs to 31 December, yet the columns asserted below end at 06.2025.
        /// </summary>
        private static readonly Zeitraum Jahr = new Zeitraum { ZeitraumID = 1, Bezeichnung = "2025", CalcVon = D(1, 1), CalcBis = D(12, 31) };
        /// <summary>
        /// The base filter for every Grid call: income, expenses and one-off amounts, with no
        /// period or missed-only restriction; tests add entries through extra.
        /// </summary>
        private static readonly BudgetFilterEnum[] Filter = { BudgetFilterEnum.Einnahmen, BudgetFilterEnum.Ausgaben, BudgetFilterEnum.Einmalbetraege };
        private readonly TestData _data = new TestData();
        /// <summary>
        /// Only the bookings a test later compares with a cell's booking list are kept, in the
        /// order they are seeded.
        /// </summary>
        private readonly List<Buchung> _essen = new List<Buchung>();
        private readonly List<Buchung> _miete = new List<Buchung>();
        private readonly Kategorie _lebensmittel, _restaurant;
        // The program-wide commands are static and keep their handlers: one recording handler for the whole run.
        private static readonly List<object> Geoeffnet = new List<object>();

        static GridViewModelTests()
        {
            // Each handler appends the parameter it was executed with, so Geoeffnet records what
            // an edit opened.
            TransactionCommands.ActivateBuchungsverwaltungByBuchung.RegisterCommand(new DelegateCommand<object>(Geoeffnet.Add));
            PaymentTransactionCommands.OpenOnlinecenterByAusgangskorbCommand.RegisterCommand(new DelegateCommand<object>(Geoeffnet.Add));
        }

        public GridViewModelTests()
        {
            var lebensmittel = _lebensmittel = _data.Kategorie("Lebensmittel");
            // Restaurant sits under Lebensmittel, which is what makes the Essen budget (with
            // subcategories) and the Lebensmittel budget (without) differ.
            var restaurant = _restaurant = _data.Kategorie("Restaurant", lebensmittel);
            var miete = _data.Kategorie("Miete");
            var gehalt = _data.Kategorie("Gehalt");
            _essen.Add(_data.Buchung(lebensmittel, D(1, 10), -50));
            _essen.Add(_data.Buchung(restaurant, D(1, 20), -30));
            _data.Buchung(gehalt, D(1, 31), 900);
            // This February booking is not kept in _essen, because the drill-down test focuses
            // January only.
            _data.Buchung(lebensmittel, D(2, 5), -120);
            _miete.Add(_data.Buchung(miete, D(3, 3), -700));
            _miete.Add(_data.Buchung(miete, D(6, 20), -700));

            // Essen takes the subcategory, Lebensmittel does not; from 16 April Essen has a new limit.
            var essen = _data.Budget("Essen", BudgetTyp.Ausgabe, BudgetIntervall.Monat);
            _data.Zuordnung(essen, lebensmittel, true);
            // Two limits: -100 from 1 January and -160 from 16 April, which splits April's Soll.
            _data.Limit(essen, D(1, 1), -100);
            _data.Limit(essen, D(4, 16), -160);
            var nurLebensmittel = _data.Budget("Lebensmittel", BudgetTyp.Ausgabe, BudgetIntervall.Monat);
            _data.Zuordnung(nurLebensmittel, lebensmittel, false);
            _data.Limit(nurLebensmittel, D(1, 1), -100);
            var einkommen = _data.Budget("Gehalt", BudgetTyp.Einnahme, BudgetIntervall.Monat);
            _data.Zuordnung(einkommen, gehalt, false);
            _data.Limit(einkommen, D(1, 1), 1000);
            // One amount for a longer interval; the tests show it as a single cell spanning
            // January to June.
            var wohnen = _data.Budget("Miete", BudgetTyp.Ausgabe, BudgetIntervall.alle24Wochen);
            _data.Zuordnung(wohnen, miete, false);
            _data.Limit(wohnen, D(1, 1), -4200);
            _data.Db.Save();
        }

        public void Dispose() => _data.Dispose();

        /// <summary>
        /// IsActive is set before filtering because an inactive grid does not compute until it is
        /// activated, as the activation test shows.
        /// </summary>
        private BudgetGridViewModel Grid(bool active = true, params BudgetFilterEnum[] extra)
        {
            var grid = new BudgetGridViewModel(_data.Db) { IsActive = active };
            // Entries passed in extra are added to the base filter.
            grid.FilterItemsSource(Jahr, Filter.Concat(extra));
            return grid;
        }

        private static BudgetRow Row(BudgetGridViewModel grid, string name) => grid.ItemsSource.Single(r => r.Budget.Bezeichnung == name);

        /// <summary>
        /// Skip(1) drops the Bezeichnung column, leaving one value per period column.
        /// </summary>
        private static IEnumerable<decimal> Soll(BudgetRow row) => row.ColumnValues.Skip(1).Select(v => v.Soll);

        [Fact]
        public void MonthColumnsShowSollProRataAndIstOfTheCategories()
        {
            var grid = Grid();

            Assert.Equal(new[] { "Bezeichnung", "01.2025", "02.2025", "03.2025", "04.2025", "05.2025", "06.2025" }, grid.ColumnCollection.Select(c => c.Headername));
            Assert.Equal(new[] { "Essen", "Gehalt", "Lebensmittel", "Miete" }, grid.ItemsSource.Select(r => r.Budget.Bezeichnung));
            var essen = Row(grid, "Essen");
            // April: half a month at 100, half at 160.
            Assert.Equal(new[] { -100m, -100m, -100m, -130m, -160m, -160m }, Soll(essen));
            // Essen takes subcategories, so January Ist is -50 + -30 = -80, and February is the
            // single -120 booking.
            Assert.Equal(new[] { -80m, -120m, 0m, 0m, 0m, 0m }, essen.ColumnValues.Skip(1).Select(v => v.Ist));
            // Without subcategories, Lebensmittel's January Ist is only the -50 booking; the
            // Restaurant -30 is left out.
            Assert.Equal(-50m, Row(grid, "Lebensmittel").ColumnValues[1].Ist);
            Assert.Equal(900m, Row(grid, "Gehalt").ColumnValues[1].Ist);
        }

        [Fact]
        public void LongerBudgetIsShownOnceInTheColumnWhereItsPeriodStarts()
        {
            var miete = Row(Grid(), "Miete");

            var start = miete.ColumnValues[1];
            // Soll is the whole -4200 once, and Ist is the two -700 rents from March and June:
            // -1400.
            Assert.Equal(-4200m, start.Soll);
            Assert.Equal(-1400m, start.Ist);
            Assert.Equal(_miete, start.Buchungen);
            // Later columns point at the starting cell through ValueColumn and hide their own Soll
            // and Ist.
            Assert.All(miete.ColumnValues.Skip(2), v => Assert.Same(start, v.ValueColumn));
            Assert.All(miete.ColumnValues.Skip(2), v => Assert.False(v.ShowSoll || v.ShowIst));
            // One border around the half-year: at its last column only.
            Assert.Equal(new[] { false, false, false, false, false, true }, miete.ColumnValues.Skip(1).Select(v => v.ShowBorder));
        }

        [Fact]
        public void LongerBudgetStartingAfterTheFirstBookingIsShownInAPeriodWithoutStart()
        {
            // A December 2024 booking moves the first column back a month.
            _data.Buchung(_lebensmittel, new DateTime(2024, 12, 28), -10);
            var grid = new BudgetGridViewModel(_data.Db) { IsActive = true };
            // This period has no calculated dates; the columns then start at the earliest
            // booking's month, as asserted.
            grid.FilterItemsSource(new Zeitraum { ZeitraumID = 12, Bezeichnung = "Gesamter Zeitraum" }, Filter);

            Assert.Equal("12.2024", grid.ColumnCollection[1].Headername);
            // Miete's limit starts on 1 January, so it is shown in the 01.2025 column, not in the
            // first column.
            Assert.Equal(-4200m, Row(grid, "Miete").ColumnValues[2].Soll);
        }

        [Fact]
        public void WeeklyBudgetIsWorkedOutPerMonthColumn()
        {
            var mittagessen = _data.Budget("Mittagessen", BudgetTyp.Ausgabe, BudgetIntervall.woechentlich);
            _data.Zuordnung(mittagessen, _restaurant, false);
            _data.Limit(mittagessen, D(1, 1), -35);

            var row = Row(Grid(), "Mittagessen");

            // At -35 a week, or -5 a day: 31-day months give -155, February's 28 days -140, and
            // 30-day months -150.
            Assert.Equal(new[] { -155m, -140m, -155m, -150m, -155m, -150m }, Soll(row));
            Assert.Equal(-30m, row.ColumnValues[1].Ist);
            // A weekly budget fits inside each column, so no cell points at another.
            Assert.All(row.ColumnValues, v => Assert.Null(v.ValueColumn));
        }

        [Fact]
        public void NurVerfehltKeepsOnlyRowsMissedInEveryColumn()
        {
            // Miete misses its half-year: the columns that period covers count as missed too.
            _data.Db.GetRepository<Budget>().Single(b => b.Bezeichnung == "Miete").BudgetDetailSet.Single().Betrag = -1000;
            // Essen and Lebensmittel miss their last month, but not January: they are dropped.
            _data.Buchung(_lebensmittel, D(6, 25), -500);
            var grid = Grid(true, BudgetFilterEnum.NurVerfehlt);

            Assert.True(grid.NurVerfehlte);
            // Gehalt misses everywhere: 1000 is expected each month, but only 900 arrives in
            // January and nothing after. Miete's 1400 spent exceeds its new limit of 1000.
            Assert.Equal(new[] { "Gehalt", "Miete" }, grid.ItemsSource.Select(r => r.Budget.Bezeichnung));
            // ItemsSource[0] is Gehalt, every column of which is marked missed.
            Assert.All(grid.ItemsSource[0].ColumnValues.Skip(1), v => Assert.True(v.Verfehlt));
        }

        [Fact]
        public void NewAnzeigeIntervallLaysOutOtherColumns()
        {
            var grid = Grid();
            grid.AnzeigeIntervall = BudgetIntervall.alleHalbeJahre;
            // The columns are recomputed by running FilterItemsSource again after the interval
            // changes.
            grid.FilterItemsSource(Jahr, Filter);

            Assert.Equal(new[] { "Bezeichnung", "Q1 2025", "Q2 2025" }, grid.ColumnCollection.Select(c => c.Headername));
            // Q1 is 3 × -100 = -300; Q2 is April's -130 plus -160 twice = -450.
            Assert.Equal(new[] { -300m, -450m }, Soll(Row(grid, "Essen")));
            // Miete's half-year cell spans both quarter columns.
            Assert.Same(Row(grid, "Miete").ColumnValues[1], Row(grid, "Miete").ColumnValues[2].ValueColumn);
            // A new BudgetSettings reads the changed interval back, so it was stored.
            Assert.Equal(BudgetIntervall.alleHalbeJahre, new BudgetSettings().AnzeigeIntervall);
        }

        [Fact]
        public void InactiveGridComputesOnlyOnActivation()
        {
            var grid = Grid(false);
            Assert.Null(grid.ItemsSource);
            Assert.Null(grid.ColumnCollection);

            grid.IsActive = true;

            // Four budgets, and seven columns: the name column plus the six months.
            Assert.Equal(4, grid.ItemsSource.Count);
            Assert.Equal(7, grid.ColumnCollection.Count);
        }

        [Fact]
        public void FocusedCellListsItsBookingsBelowTheTable()
        {
            var grid = Grid();
            // A Func re-reads the drill-down items at each call, because focusing a cell refreshes
            // them.
            var items = new Func<IEnumerable<Buchung>>(() => grid.DrillDownGrid.MainGridViewModel.Items.Cast<Buchung>());

            // The January Essen cell lists both January food bookings, including the one under
            // Restaurant.
            grid.ColumnFocused(new BudgetGridFocusedData { Row = Row(grid, "Essen"), Column = grid.ColumnCollection[1] });
            Assert.Equal(_essen, items());

            // A column covered by the half-year shows the bookings of the cell that spans it.
            grid.ColumnFocused(new BudgetGridFocusedData { Row = Row(grid, "Miete"), Column = grid.ColumnCollection[3] });
            Assert.Equal(_miete, items());

            // A row focused without a column leaves the drill-down list empty.
            grid.ColumnFocused(new BudgetGridFocusedData { Row = Row(grid, "Miete") });
            Assert.Empty(items());
        }

        [Fact]
        public void EditingABookingBelowTheTableOpensItThroughTheProgramsCommands()
        {
            var grid = Grid();
            grid.ColumnFocused(new BudgetGridFocusedData { Row = Row(grid, "Essen"), Column = grid.ColumnCollection[1] });
            var drillDown = grid.DrillDownGrid.MainGridViewModel;
            // Cleared here because the static list keeps entries from earlier tests.
            Geoeffnet.Clear();

            drillDown.SelectedItems.Add(_essen[1]);
            // EditCommand works on the selected bookings; its parameter is not used here.
            drillDown.EditCommand.Execute(null);
            Assert.Equal(new object[] { _essen[1] }, Geoeffnet);

            // A payment order (type 1) opens through its entry in the outgoing basket.
            _essen[0].Buchungstyp = 1;
            // The basket entry is linked to the booking through BuchungID; the edit then passes
            // this entry, not the booking.
            var korb = _data.Db.CreateObject<Ausgangskorb>();
            korb.BuchungID = _essen[0].BuchungID;
            drillDown.SelectedItems.Clear();
            drillDown.SelectedItems.Add(_essen[0]);
            drillDown.EditCommand.Execute(null);
            Assert.Same(korb, Geoeffnet[1]);
        }

        [Fact]
        public void ResizingTheFirstPeriodColumnResizesAllAndIsRemembered()
        {
            var grid = Grid();

            // Only the first period column is resized here.
            grid.ColumnCollection[1].Width = 230;

            Assert.All(grid.ColumnCollection.Skip(1), c => Assert.Equal(230, c.Width.Value));
            // The name column keeps its own width of 200.
            Assert.Equal(200, grid.ColumnCollection[0].Width.Value);
            // A new view model on the same database reads 230 back, so the width was stored.
            Assert.Equal(230, new BudgetGridViewModel(_data.Db).ColumnWidth);
        }
    }
}
