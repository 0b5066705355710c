using System;
using System.Linq;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.SharedUI.ViewModel;
using Xunit;

namespace Budgetverwaltung.Tests
{
    /// <summary>The tick rules of the category tree (job 17): Wohnen with Miete (Umlagen, Heizung) and Strom, Freizeit, and Garage and Nebenkosten under the inactive Altbau.</summary>
    public class CategoryViewModelTests : IDisposable
    {
        private readonly TestData _data = new TestData();
        private readonly Kategorie _wohnen;
        private readonly Kategorie _miete;
        private readonly Kategorie _freizeit;
        private readonly Kategorie _alt;
        private readonly CategoryViewModel _viewModel;
        private int _changed;

        public CategoryViewModelTests()
        {
            _wohnen = _data.Kategorie("Wohnen");
            _miete = _data.Kategorie("Miete", _wohnen);
            _data.Kategorie("Heizung", _data.Kategorie("Umlagen", _miete));
            _data.Kategorie("Strom", _wohnen);
            _freizeit = _data.Kategorie("Freizeit");
            _alt = _data.Kategorie("Alt", aktiv: false);
            var altbau = _data.Kategorie("Altbau", aktiv: false);
            _data.Kategorie("Garage", altbau);
            _data.Kategorie("Nebenkosten", altbau);
            _data.Db.Save();
            _viewModel = new CategoryViewModel(_data.Db.GetActiveEntities<Kategorie>());
            _viewModel.CategoryChanged += (s, e) => _changed++;
        }

        public void Dispose() => _data.Dispose();

        private CategoryItemViewModel Item(string name) => _viewModel.Categories.Single(c => c.Kategorie.Kategoriename == name);

        private void Tick(string name, bool? value)
        {
            Item(name).IsChecked = value;
            _viewModel.CheckChangedCommand.Execute(Item(name));
        }

        private bool?[] States() => new[] { "Wohnen", "Miete", "Strom", "Freizeit" }.Select(n => Item(n).IsChecked).ToArray();

        [Fact]
        public void TickingFollowsTheParentAndSiblingRules()
        {
            Assert.DoesNotContain(_viewModel.Categories, c => c.Kategorie == _alt);

            // A ticked parent covers its children: they turn null.
            Tick("Wohnen", true);
            Assert.Equal(new bool?[] { true, null, null, false }, States());
            Assert.True(Item("Wohnen").MitUnterkategorie);
            Assert.True(_viewModel.IsDirty);
            Assert.Equal(1, _changed);

            // Unticking one child ticks its siblings explicitly.
            Tick("Miete", false);
            Assert.Equal(new bool?[] { true, false, true, false }, States());
            Assert.False(Item("Wohnen").MitUnterkategorie);

            // Ticking the last sibling again collapses the group to null under the parent.
            Tick("Miete", true);
            Assert.Equal(new bool?[] { true, null, null, false }, States());
            Assert.Equal(3, _changed);

            // Unticking a grandchild ticks every inherited level above it explicitly, up to Wohnen.
            Tick("Heizung", false);
            Assert.Equal(new bool?[] { true, true, true, false }, States());
            Assert.True(Item("Umlagen").IsChecked);

            // Subcategories of an inactive category stand at the top level in full: each tick stays true.
            Tick("Garage", true);
            Tick("Nebenkosten", true);
            Assert.True(Item("Garage").IsChecked);
            Assert.True(Item("Nebenkosten").IsChecked);
            Assert.True(Item("Nebenkosten").MitUnterkategorie);
        }

        [Fact]
        public void SetDataTicksTheAssignedCategoriesWithoutMakingItDirty()
        {
            var budget = _data.Budget("Haus", BudgetTyp.Ausgabe, BudgetIntervall.Monat);
            _data.Zuordnung(budget, _wohnen, true);
            _data.Zuordnung(budget, _freizeit, false);
            _data.Zuordnung(budget, _alt, false);
            Tick("Miete", true);

            _viewModel.SetData(budget, _data.Db.GetActiveEntities<Kategorie>());

            Assert.Equal(new bool?[] { true, null, null, true }, States());
            Assert.False(Item("Freizeit").MitUnterkategorie);
            // An inactive category comes back into the tree while a budget uses it.
            Assert.True(Item("Alt").IsChecked);
            Assert.False(_viewModel.IsDirty);
        }
    }
}
