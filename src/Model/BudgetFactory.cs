/*
 * Turns the input of the budget dialog (name, description, checked categories, interval rows and
 * settings) into a Budget with its BudgetDetail and BudgetZuordnung children, either for a new
 * budget or by replacing the children of an existing one. Both public methods go through
 * HandleInternal. It runs its checks in order, shows a hint and returns false at the first
 * failure, and only then writes fields and adds the new children. Entities come from
 * DataProviderContainer.DefaultUnitOfWork when one is set, otherwise from plain constructors. The
 * BudgetModel passed in serves the duplicate-name check and the deletion of old children.
 */
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Model
{
    public class BudgetFactory
    {
        #region Fields

        /// <summary>
        /// Used by HandleInternal for the duplicate-name check and by ModifyBudget to delete the
        /// replaced details and assignments.
        /// </summary>
        private readonly BudgetModel _model;

        #endregion

        #region Ctor

        public BudgetFactory(BudgetModel model)
        {
            _model = model;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the new budget was filled and attached to the unit of work. Returns
        /// false, after HandleInternal has shown its hint, when the input is rejected.
        /// </summary>
        public bool CreateNewBudget(string bezeichnung, string beschreibung, 
            CategoryViewModel categoryViewModel, IntervallViewModel intervallViewModel, SettingsViewModel settingsViewModel)
        {
            Budget budget = GetNewBudget();

            // The budget already exists in the unit of work at this point, so its BudgetID is what
            // the duplicate check compares against.
            bool result = HandleInternal(budget, bezeichnung, beschreibung, categoryViewModel, intervallViewModel, settingsViewModel);

            // The unit of work keeps what CreateObject made, so a rejected budget is dropped again;
            // otherwise the next Save would store it without name, interval or categories.
            if (!result && DataProviderContainer.DefaultUnitOfWork != null)
            {
                DataProviderContainer.DefaultUnitOfWork.Delete(budget);
            }

            return result;
        }

        /// <summary>
        /// Replaces all details and assignments. HandleInternal first builds the new ones from the
        /// dialog; only when it accepts the input are the old ones deleted from the model and
        /// removed from the collections, so rejected input leaves the budget as it was.
        /// </summary>
        public bool ModifyBudget(Budget budget, CategoryViewModel categoryViewModel, 
            IntervallViewModel intervallViewModel, SettingsViewModel settingsViewModel)
        {
            // A null budget or model is rejected silently, with no hint shown.
            if (budget == null || _model == null)
            {
                return false;
            }

            // ToList takes a snapshot of the old items, so the loops below neither enumerate the
            // sets while their items are removed nor touch the new ones.
            var budgetDetails = budget.BudgetDetailSet.ToList();
            var budgetZuordnungen = budget.BudgetZuordnungSet.ToList();

            // The budget's current name and description are passed back in, so a modify keeps them
            // and only revalidates them. On rejection the old children stay, because nothing has
            // been deleted yet.
            if (!HandleInternal(budget, budget.Bezeichnung, budget.Beschreibung, categoryViewModel, intervallViewModel, settingsViewModel))
            {
                return false;
            }

            // The new details added by HandleInternal are not in the snapshot, so only the
            // previous ones are deleted here.
            foreach (BudgetDetail budgetDetail in budgetDetails)
            {
                _model.Details.Delete(budgetDetail);
                budget.BudgetDetailSet.Remove(budgetDetail);
            }

            foreach (BudgetZuordnung budgetZuordnung in budgetZuordnungen)
            {
                _model.Zuordnungen.Delete(budgetZuordnung);
                budget.BudgetZuordnungSet.Remove(budgetZuordnung);
            }

            return true;
        }

        private bool HandleInternal(Budget budget, string bezeichnung, string beschreibung, 
            CategoryViewModel categoryViewModel, IntervallViewModel intervallViewModel, SettingsViewModel settingsViewModel)
        {
            // Checks run in this order: name, duplicate name, at least one category, interval
            // validation. Only the first failure is reported.
            if (string.IsNullOrEmpty(bezeichnung))
            {
                HinweisProvider.Show(HinweisKonstanten.HKategorieKeineBezeichnung);
                return false;
            }

            // The budget's own ID is passed along with the name, so the check can tell this budget
            // apart from another one with the same name.
            if (_model.Exist(bezeichnung, budget.BudgetID))
            {
                HinweisProvider.Show(HinweisKonstanten.HBudgetExistiertBereits);
                return false;
            }

            // Only items whose IsChecked is exactly true count. ToList fixes the set used both for
            // the empty check and for the assignment loop below.
            var categories = categoryViewModel.Categories.Where(k => k.IsChecked == true).ToList();

            if (!categories.Any())
            {
                HinweisProvider.Show(HinweisKonstanten.HKategorieAuswaehlen);
                return false;
            }

            // A failed interval validation returns without a hint of its own here.
            if (!intervallViewModel.Validate())
            {
                return false;
            }

            // Deferred query, evaluated by the foreach below. Rows that are not IsValid or are
            // flagged IsNew produce no BudgetDetail.
            var detailVmSet = 
                intervallViewModel.DetailViewModels.Where(d => d.IsValid && !d.IsNew);

            // Fields are written only after every check has passed, so rejected input leaves the
            // budget unchanged.
            budget.Bezeichnung = bezeichnung;
            budget.Beschreibung = beschreibung;
            budget.IntervallEnum = intervallViewModel.SelectedBudgetIntervall;
            budget.TypEnum = intervallViewModel.SelectedBudgetTyp;

            foreach (BudgetDetailViewModel detailViewModel in detailVmSet)
            {
                BudgetDetail budgetDetail = GetNewBudgetDetail();

                budgetDetail.StartDatum = detailViewModel.StartDatum;
                budgetDetail.Typ = (int?)detailViewModel.BudgetDetailTyp;
           
                // The sign follows the budget type: 50 entered for an Einnahme budget is stored as
                // 50, for an Ausgabe budget as -50. Any other type leaves Betrag unset.
                if (budget.TypEnum == Services.Base.Enums.BudgetTyp.Einnahme)
                {
                    budgetDetail.Betrag = detailViewModel.Betrag;
                }
                else if (budget.TypEnum == Services.Base.Enums.BudgetTyp.Ausgabe)
                {
                    budgetDetail.Betrag = -detailViewModel.Betrag;
                }

                budget.BudgetDetailSet.Add(budgetDetail);
            }

            foreach (var categoryItemViewModel in categories)
            {
                BudgetZuordnung budgetZuordnung = GetNewBudgetZuordnung();

                // Each checked category gets one assignment, and its subcategory flag is copied
                // from the item.
                budgetZuordnung.Kategorie = categoryItemViewModel.Kategorie;
                budgetZuordnung.MitUnterkategorien = categoryItemViewModel.MitUnterkategorie;
                budgetZuordnung.Budget = budget;
                budget.BudgetZuordnungSet.Add(budgetZuordnung);
            }

            budget.EinAusVerrechnen = settingsViewModel.EinAusVerrechnen;
            budget.PrognoseBeruecksichtigen = settingsViewModel.PrognoseBeruecksichtigen;
            // The flag is the inverse of IstLimit: with IstLimit checked, exceeding the budget is
            // not shown as green.
            budget.UeberschreitenIsGruen = !settingsViewModel.IstLimit;

            return true;
        }

        #endregion

        #region Factory

        /// <summary>
        /// The three factory methods share one pattern: tracked by the unit of work when available,
        /// otherwise a detached new instance.
        /// </summary>
        private static Budget GetNewBudget()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<Budget>();
            }

            return new Budget();
        }

        private static BudgetDetail GetNewBudgetDetail()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<BudgetDetail>();
            }

            return new BudgetDetail();
        }

        private static BudgetZuordnung GetNewBudgetZuordnung()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                return DataProviderContainer.DefaultUnitOfWork.CreateObject<BudgetZuordnung>();
            }

            return new BudgetZuordnung();
        }

        #endregion
    }
}
