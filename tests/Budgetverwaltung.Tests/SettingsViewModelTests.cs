/*
 * Feeds SettingsViewModel plain Budget objects, without a database, and checks how their flags are
 * read, when the view model counts as dirty, and the licence-gated forecast setting.
 */
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Services.PocoEntities;
using Xunit;

namespace Budgetverwaltung.Tests
{
    /// <summary>The settings part of the details panel (jobs 3 and 5).</summary>
    public class SettingsViewModelTests
    {
        [Fact]
        public void SetDataReadsTheBudgetAndIsNotDirtyAfterwards()
        {
            var viewModel = new SettingsViewModel();

            // UeberschreitenIsGruen is stored inverted as IstLimit.
            viewModel.SetData(new Budget { UeberschreitenIsGruen = true, EinAusVerrechnen = true, PrognoseBeruecksichtigen = false });
            Assert.False(viewModel.IstLimit);
            Assert.True(viewModel.EinAusVerrechnen);
            Assert.False(viewModel.PrognoseBeruecksichtigen);
            // Loading the budget changes every property yet leaves the view model clean.
            Assert.False(viewModel.IsDirty);

            // Missing values: a limit, not offset, forecast considered.
            viewModel.SetData(new Budget());
            Assert.True(viewModel.IstLimit);
            Assert.False(viewModel.EinAusVerrechnen);
            Assert.True(viewModel.PrognoseBeruecksichtigen);
            Assert.False(viewModel.IsDirty);

            // Only a change made after SetData marks it dirty.
            viewModel.IstLimit = false;
            Assert.True(viewModel.IsDirty);
        }

        [Fact]
        public void ForecastSettingIsDisabledWithoutLicence()
        {
            // Without the forecast licence, the forecast setting stays disabled.
            Assert.False(new SettingsViewModel().BudgetPrognoseEnabled);
        }
    }
}
