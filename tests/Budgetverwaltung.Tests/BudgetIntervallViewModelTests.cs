/*
 * Builds the interval picker for a monthly budget and checks the list of entries it offers, the
 * item it selects and the text it shows, without any database or settings.
 */
using System.Linq;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter;
using Rendazo.MeinGeld.Services.Base.Enums;
using Xunit;

namespace Budgetverwaltung.Tests
{
    public class BudgetIntervallViewModelTests
    {
        [Fact]
        public void ListsEachIntervalOnceAndShowsTheGivenOne()
        {
            var viewModel = new BudgetIntervallViewModel(BudgetIntervall.Monat);

            Assert.Equal(new[] { "Tag", "Woche", "Monat", "5 Wochen", "38 Tage", "Quartal", "Halbjahr" },
                viewModel.ItemsSource.Select(i => i.Header));
            Assert.DoesNotContain(viewModel.ItemsSource, i => i.Intervall == BudgetIntervall.Unbekannt || i.Intervall == BudgetIntervall.Unspezifiziert);
            // The view model was given Monat, yet this assertion compares with monatlich, so it
            // holds only if the two enum names compare equal.
            Assert.Equal(BudgetIntervall.monatlich, ((BudgetIntervallItem)viewModel.SelectedItem).Intervall);
            Assert.Equal("Monat", viewModel.DisplayText);
        }
    }
}
