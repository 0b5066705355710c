/*
 * Builds the forecast filter without the forecast licence, checks its entries, then ticks every
 * entry after the separator and checks that the selection combines them as flags.
 */
using System.Linq;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter;
using Rendazo.MeinGeld.Services.Base.Enums;
using Xunit;

namespace Budgetverwaltung.Tests
{
    /// <summary>The forecast filter menu (job 16).</summary>
    public class PrognoseTests
    {
        [Fact]
        public void TickedEntriesAreCombinedAndTheOverrunEntryNeedsTheLicence()
        {
            var filter = new PrognoseBudgetFilterModel();

            // The licence refuses Prognoserechnung: no overrun entry; the separator has no value.
            Assert.Equal(new object[] { PrognoseBudgetsArt.AlleAnzeigen, null, PrognoseBudgetsArt.NurVerfehlteBudgetAnzeigen, PrognoseBudgetsArt.ProjezierteBudgetsAnzeigen },
                filter.ItemsSource.Select(i => i.Item));

            // Skip(2) passes over AlleAnzeigen and the separator; each tick is followed by the
            // command, as a menu click would do.
            foreach (var entry in filter.ItemsSource.Skip(2))
            {
                entry.IsChecked = true;
                filter.ChangedFilterCommand.Execute(entry);
            }

            // The two ticked entries are combined into one value with a bitwise or.
            Assert.Equal(PrognoseBudgetsArt.NurVerfehlteBudgetAnzeigen | PrognoseBudgetsArt.ProjezierteBudgetsAnzeigen, filter.SelectedItem);
        }
    }
}
