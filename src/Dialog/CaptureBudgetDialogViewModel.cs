/*
 * Runs the dialog for creating a new budget. The constructor builds the settings, category and
 * interval view models, subscribes to their change events and proposes a starting name. When the
 * category selection changes, a new name is proposed, but only while the user has not overwritten
 * the previous suggestion. When the budget type changes, the limit flag in the settings is kept in
 * step. On OK, a BudgetFactory builds the budget from the entered values, and only if it reports
 * success are changes saved and the base OK handling run.
 */
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.PocoEntities.Datenbank;
using Rendazo.MeinGeld.Services.SharedUI.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    public class CaptureBudgetDialogViewModel : DialogBaseViewModel
    {
        private readonly BudgetModel _model;
        private string _bezeichnung;
        private string _beschreibung;
        private SettingsViewModel _settingsViewModel;
        private CategoryViewModel _categoryViewModel;
        private IntervallViewModel _intervallViewModel;
        /// <summary>
        /// Holds the last name SetBezeichnung generated. While Bezeichnung still equals it, the
        /// user has not typed a name of their own, so it may be replaced. Both start as null, and
        /// CompareOrdinal(null, null) is 0, so the first call in the constructor proceeds.
        /// </summary>
        private string _bezeichnungByCode;

        public CaptureBudgetDialogViewModel(BudgetModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            _model = model;
            SettingsViewModel = new SettingsViewModel() { IsReadOnly = false, PrognoseBeruecksichtigen = true, EinAusVerrechnen = true };
            CategoryViewModel = new CategoryViewModel(model.Kategorien) { IsReadOnly = false };
            CategoryViewModel.CategoryChanged += OnCategoryViewModel_CategoryChanged;
            IntervallViewModel = new IntervallViewModel(false) { IsReadOnly = false };
            IntervallViewModel.AddInitialRow();
            IntervallViewModel.PropertyChanged += OnIntervallViewModel_PropertyChanged;
            // Must come after CategoryViewModel is assigned, because SetBezeichnung reads its
            // Categories.
            SetBezeichnung();
        }

        private void OnIntervallViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IntervallViewModel.SelectedBudgetTyp))
            {
                // For example, selecting BudgetTyp.Limit sets IstLimit to true, and any other type
                // sets it to false; other property changes are ignored.
                SettingsViewModel.IstLimit = IntervallViewModel.SelectedBudgetTyp == BudgetTyp.Limit;
            }
        }

        public string Bezeichnung
        {
            get => _bezeichnung;
            set
            {
                if (value == _bezeichnung)
                {
                    return;
                }

                _bezeichnung = value;
                OnPropertyChanged(null, nameof(Bezeichnung));
            }
        }

        public string Beschreibung
        {
            get => _beschreibung;
            set
            {
                if (value == _beschreibung)
                {
                    return;
                }

                _beschreibung = value;
                OnPropertyChanged(null, nameof(Beschreibung));
            }
        }

        public SettingsViewModel SettingsViewModel
        {
            get => _settingsViewModel;
            set
            {
                if (value == _settingsViewModel)
                {
                    return;
                }

                _settingsViewModel = value;
                OnPropertyChanged(null, nameof(SettingsViewModel));
            }
        }

        public CategoryViewModel CategoryViewModel
        {
            get => _categoryViewModel;
            set
            {
                if (value == _categoryViewModel)
                {
                    return;
                }

                _categoryViewModel = value;
                OnPropertyChanged(null, nameof(CategoryViewModel));
            }
        }

        public IntervallViewModel IntervallViewModel
        {
            get => _intervallViewModel;
            set
            {
                if (value == _intervallViewModel)
                {
                    return;
                }

                _intervallViewModel = value;
                OnPropertyChanged(null, nameof(IntervallViewModel));
            }
        }

        public override void Ok_Execute(Window obj)
        {
            var budgetFactory = new BudgetFactory(_model);
            var erfolg = budgetFactory.CreateNewBudget(Bezeichnung, Beschreibung, CategoryViewModel, IntervallViewModel, SettingsViewModel);

            // On failure nothing is saved and the base OK handling is skipped, so the dialog stays
            // in its current state.
            if (!erfolg)
            {
                return;
            }
            Save();
            base.Ok_Execute(obj);
        }

        private void SetBezeichnung()
        {
            // A nonzero result means the user edited the name, so their text is kept.
            if (string.CompareOrdinal(_bezeichnungByCode, Bezeichnung) != 0)
            {
                return;
            }

            string bezeichnung = string.Empty;
            // Three cases: exactly one checked category gives its name, several give the first
            // one's name plus " und weitere", and none gives "Neues Budget". Each candidate is
            // then made unique against existing budgets.
            var checkedCategories = CategoryViewModel.Categories.Where(k => k.IsChecked == true);
            if (checkedCategories.Count() == 1)
            {
                bezeichnung = GetBezeichnungFromCategory(checkedCategories.First().Kategorie.Kategoriename);
            }
            else if (checkedCategories.Count() > 1)
            {
                string s = checkedCategories.First().Kategorie.Kategoriename + " und weitere";
                bezeichnung = GetBezeichnungFromCategory(s);
            }
            else if (!checkedCategories.Any())
            {
                bezeichnung = GetBezeichnungFromCategory("Neues Budget");
            }

            // Recorded before assigning Bezeichnung so that the two match and later category
            // changes may still replace the name.
            _bezeichnungByCode = bezeichnung;
            Bezeichnung = bezeichnung;
        }

        private string GetBezeichnungFromCategory(string katname)
        {
            // If the name is free it is used as is. Otherwise numbering starts at "(1)"; for
            // example, with "Miete" and "Miete (1)" taken, the result is "Miete (2)".
            if (_model.Exist(katname))
            {
                string titel = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", katname, 1);
                return GetNewTitelRecusive(1, titel);
            }
            return katname;
        }

        /// <summary>
        /// Recurses once per taken title, swapping the "(index)" text for "(index + 1)" until
        /// _model.Exist reports the title as unused.
        /// </summary>
        private string GetNewTitelRecusive(int index, string titel)
        {
            if (!_model.Exist(titel))
            {
                return titel;
            }
            var newIndex = index + 1;
            titel = titel.Replace(string.Format(CultureInfo.CurrentCulture, "({0})", index),
                string.Format(CultureInfo.CurrentCulture, "({0})", newIndex));
            return GetNewTitelRecusive(newIndex, titel);
        }

        public void Save()
        {
            // Without a default unit of work, Save does nothing, so the created budget is not
            // persisted here.
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                DataProviderContainer.DefaultUnitOfWork.Save();
            }
        }

        /// <summary>
        /// Each change to the checked categories recomputes the suggested name, subject to the
        /// user-edit check in SetBezeichnung.
        /// </summary>
        private void OnCategoryViewModel_CategoryChanged(object sender, EventArgs e)
        {
            SetBezeichnung();
        }
    }
}
