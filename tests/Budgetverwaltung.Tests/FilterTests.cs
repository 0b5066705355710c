/*
 * Drives the budget filter view model the way its menu does, by ticking an entry and then running
 * ChangedFilterCommand with it. Each test then checks four things: the flags stored through
 * FilterPersistence, the display text, the selected entries, and what the filter bar reports. A
 * fresh TestData per test removes the Budget filter keys from Config on Dispose, so a choice
 * written by one test does not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.Interfaces;
using Xunit;
using static Rendazo.MeinGeld.Services.Base.Enums.BudgetFilterEnum;

namespace Budgetverwaltung.Tests
{
    /// <summary>The budget filter menu of the filter bar (job 8), stored through FilterPersistence in Config.</summary>
    public class FilterTests : IDisposable
    {
        /// <summary>
        /// Held for its Dispose, which removes the filter keys this class writes to Config after
        /// each test.
        /// </summary>
        private readonly TestData _data = new TestData();
        /// <summary>
        /// Shared within one test: a view model reads its start state from it when built and writes
        /// to it on each click, so a test can set flags on it before building a view model.
        /// </summary>
        private readonly FilterPersistence _persistence = new FilterPersistence();

        public void Dispose() => _data.Dispose();

        /// <summary>As the menu does: the entry toggles, then its command runs with it.</summary>
        private static void Click(BudgetFilterViewModel viewModel, BudgetFilterEnum entry, bool isChecked)
        {
            viewModel.ItemsSource[entry].IsChecked = isChecked;
            viewModel.ChangedFilterCommand.Execute(viewModel.ItemsSource[entry]);
        }

        /// <summary>
        /// SelectedItem is typed object; it is cast to the sequence of selected entries so their
        /// order can be compared.
        /// </summary>
        private static BudgetFilterEnum[] Selected(object selectedItem) => ((IEnumerable<BudgetFilterEnum>)selectedItem).ToArray();

        [Fact]
        public void AChoiceIsStoredShownSelectedReportedByTheBarAndReadBack()
        {
            var viewModel = new BudgetFilterViewModel(_persistence);
            var bar = new FilterBarViewModel();
            var reported = new List<FilterBarItemChangedEventArgs>();
            bar.FilterBarItemChanged += (s, e) => reported.Add(e);
            bar.AddCustomFilterBarItem(viewModel);

            Click(viewModel, Einnahmen, false);

            Assert.False(_persistence.Einnahmen);
            Assert.Equal("keine Einnahmen anzeigen, nur für aktiven Zeitpunkt anzeigen", viewModel.DisplayText);
            Assert.Equal(new[] { NurAktivenZeitraum, Ausgaben, Einmalbetraege }, Selected(viewModel.SelectedItem));
            // The bar was subscribed before the view model was added, and the test expects two
            // reports from adding it and the click together, the last carrying the new selection.
            Assert.Equal(2, reported.Count);
            Assert.All(reported, e => Assert.Equal(FilterTypes.BudgetFilter, e.FilterType));
            Assert.Equal(new[] { NurAktivenZeitraum, Ausgaben, Einmalbetraege }, Selected(reported.Last().SelectedItem));

            // A second view model on a new FilterPersistence reads the unticked Einnahmen back,
            // which shows the choice reached Config and not just the first persistence object.
            var again = new BudgetFilterViewModel(new FilterPersistence());
            Assert.False(again.ItemsSource[Einnahmen].IsChecked);
            Assert.Equal(viewModel.DisplayText, again.DisplayText);
        }

        [Fact]
        public void EinmalbetraegeNeedEinnahmenOrAusgaben()
        {
            var viewModel = new BudgetFilterViewModel(_persistence);
            Click(viewModel, Einnahmen, false);
            Click(viewModel, Ausgaben, false);

            // Still ticked, but disabled: not selected.
            Assert.False(viewModel.ItemsSource[Einmalbetraege].IsEnable);
            Assert.Equal(new[] { NurAktivenZeitraum }, Selected(viewModel.SelectedItem));

            // With Einmalbetraege stored off, its phrase appears in the text while Ausgaben is on;
            // after Ausgaben is unticked too, the entry is disabled and its phrase drops out, as
            // the next assertion shows.
            _persistence.Einmalbetraege = false;
            viewModel = new BudgetFilterViewModel(_persistence);
            Assert.Contains("keine Einmalbeträge anzeigen", viewModel.DisplayText);
            Click(viewModel, Ausgaben, false);
            Assert.Equal("keine Einnahmen anzeigen, keine Ausgaben anzeigen, nur für aktiven Zeitpunkt anzeigen", viewModel.DisplayText);

            // Ticking Ausgaben again re-enables Einmalbetraege, and its stored off state is named
            // in the text once more.
            Click(viewModel, Ausgaben, true);
            Assert.True(viewModel.ItemsSource[Einmalbetraege].IsEnable);
            Assert.Contains("keine Einmalbeträge anzeigen", viewModel.DisplayText);
        }

        [Fact]
        public void AlleRestoresTheDefaults()
        {
            // Storage starts away from the defaults, so there is something for Alle to reset.
            _persistence.NurVerfehlt = true;
            _persistence.Einnahmen = false;
            _persistence.Ausgaben = false;
            var viewModel = new BudgetFilterViewModel(_persistence);
            Click(viewModel, Ausgaben, false);
            Assert.Equal("nur verfehlte Budgets anzeigen, keine Einnahmen anzeigen, keine Ausgaben anzeigen, nur für aktiven Zeitpunkt anzeigen", viewModel.DisplayText);

            // Alle is executed without first changing its tick, unlike the entries set through
            // Click.
            viewModel.ChangedFilterCommand.Execute(viewModel.ItemsSource[Alle]);

            Assert.Equal("Es ist kein Filter aktiv", viewModel.DisplayText);
            // Unlike the first test, NurAktivenZeitraum is no longer selected after the reset.
            Assert.Equal(new[] { Einnahmen, Ausgaben, Einmalbetraege }, Selected(viewModel.SelectedItem));
            Assert.True(viewModel.ItemsSource[Einmalbetraege].IsEnable);
            // The reset reaches the stored flags as well, not only the view model.
            Assert.False(_persistence.NurVerfehlt || _persistence.NurAktiveZeitraum);
            Assert.True(_persistence.Einnahmen && _persistence.Ausgaben && _persistence.Einmalbetraege);
        }
    }
}
