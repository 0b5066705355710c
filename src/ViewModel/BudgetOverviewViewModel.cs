/*
 * Drives a budget list with a details panel built from three sub-viewmodels: settings, category
 * and interval. FilterItemsSource refills ItemsSource from the model and restores the previous
 * selection. Every change to SelectedItems refreshes command states, asks about unsaved panel
 * edits, and reloads the panels through SetDetailsData. EditMode switches the panels between
 * read-only and editable, and remembers the budget being edited in _modifiedBudget. Saving writes
 * through BudgetFactory and the default unit of work, then raises DataChanged. Load must store the
 * container before the column dialog can be opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Rendazo.ApplicationModel.Services;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.UI.Controls;
using Microsoft.Practices.Prism.Commands;
using Unity;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel
{
    public class BudgetOverviewViewModel : NotifyPropertyChanged, IDisposable, IDockablePropertyGridViewModel
    {
        /// <summary>
        /// Set only by OnViewLoaded. Until it is set, SetSelectedBudget parks the requested budget
        /// in _selectItemAfterViewLoade instead of selecting it.
        /// </summary>
        private bool _viewIsLoaded;
        private Budget _selectItemAfterViewLoade;
        /// <summary>
        /// Raised by RaiseDataChangedEvent after a save that asked for the event, once the detail
        /// panels have been refreshed.
        /// </summary>
        public EventHandler<EventArgs> DataChanged;
        private IUnityContainer _container;

        private readonly BudgetModel _model;
        private Waehrung _hauswaehrung;

        public Waehrung Hauswaehrung
        {
            get { return _hauswaehrung; }
            set
            {
                if (value == _hauswaehrung) return;
                _hauswaehrung = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while the selection-change handler runs CheckChanges. It is reset in a finally
        /// block, so it also clears when the prompt or the save throws.
        /// </summary>
        public bool CollectionChanging;
        private const String ModuleApplicationName = "BudgetOverviewViewModel";

        /// <summary>
        /// The SelectedItems handler is attached last because it calls SetDetailsData.
        /// SetDetailsData needs the three sub-viewmodels, which must already exist by then.
        /// </summary>
        public BudgetOverviewViewModel(BudgetModel model)
        {
            _model = model;
            _model.Kategorien.ObjectSetChanged += OnKategorienObjectSetChanged;

            BudgetSettings = new BudgetSettings();

            Settings = new GridSettings();

            ColumnSettingToGrid();

            ConfigDataGridCommand = new DelegateCommand<object>(ConfigDataGrid_Execute);

            ShowDetailsCommand = new DelegateCommand<object>(ShowDetails_Execute);
            HideDetailsCommand = new DelegateCommand<object>(HideDetails_Execute);
            EditCommand = new DelegateCommand<object>(Edit_Execute, Edit_CanExecute);
            SaveCommand = new DelegateCommand<object>(Save_Execute);
            CancelCommand = new DelegateCommand<object>(Cancel_Execute);
            DeleteCommand = new DelegateCommand<object>(Delete_Execute, Delete_CanExecute);

            SettingsViewModel =  new SettingsViewModel();
            CategoryViewModel = new CategoryViewModel(model.Kategorien);
            IntervallViewModel = new IntervallViewModel(true);

            ItemsSource = new ObservableCollection<Budget>();
            SelectedItems = new ObservableCollection<Budget>();
            SelectedItems.CollectionChanged += OnSelectedItems_CollectionChanged;
        }

        private void ColumnSettingToGrid()
        {
            ColumnSettings = Settings.GetColumnSettings();
        }

        /// <summary>
        /// Stored in the user-scope configuration under the module name. Reads an empty string when
        /// nothing has been stored.
        /// </summary>
        public String PropertyGridSettings
        {
            get { return Config.GetStringProperty(ModuleApplicationName, "PropertyGridSettings", string.Empty); }
            set { Config.SetProperty(Config.Scope.User, ModuleApplicationName, "PropertyGridSettings", value); }
        }

        private RendazoGridColumnSettings _columnSettings;

        public RendazoGridColumnSettings ColumnSettings
        {
            get { return _columnSettings; }
            set
            {
                _columnSettings = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Focus on the property grid enters edit mode only for a single selection. The EditMode
        /// setter alone would also accept several selected budgets and take the first.
        /// </summary>
        public void OnPropertyGridGotFocus(object sender, object args)
        {
            if (EditMode == false && SelectedItems.Count == 1)
            {
                EditMode = true;
            }
        }

        /// <summary>
        /// Only the Modified change type rebuilds the category tree. All other change types of the
        /// category set are ignored.
        /// </summary>
        private void OnKategorienObjectSetChanged(IActiveEntities<Kategorie> activeentities,
            DatabaseAccess.RepositoryInterfaces.ObjectSetChangedEventArgs e)
        {
            if (e.ObjectSetChangedType == DatabaseAccess.RepositoryInterfaces.ObjectSetChangedTypes.Modified)
            {
                CategoryViewModel.UpdateTree(_model.Kategorien, null);
            }
        }

        public void Load(IUnityContainer container)
        {
            _container = container;
            // Hauswaehrung raises PropertyChanged only when the cache returns a different instance
            // than the one held.
            Hauswaehrung = DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;
        }

        /// <summary>
        /// Selected budgets are remembered by BudgetID, so each one is found again even if the
        /// model returns a new object for it. For example, if IDs 5 and 9 were selected and only 9
        /// is in the new result, the selection becomes that one budget.
        /// </summary>
        public void FilterItemsSource(Zeitraum zeitraum, IEnumerable<BudgetFilterEnum> budgetFilterItems)
        {
            var selectedIds = SelectedItems.Select(i => i.BudgetID).ToList();

            ItemsSource.Clear();
            var calculatedBudgets = _model.GetCalculatedCollection(zeitraum, budgetFilterItems);
            foreach (var budget in calculatedBudgets)
            {
                ItemsSource.Add(budget);
            }

            // Clear and each Add raise CollectionChanged, so every step runs CheckChanges and
            // SetDetailsData. If earlier selections all vanish from the new result, the selection
            // stays empty; the first item is auto-selected only when nothing was selected before.
            SelectedItems.Clear();
            if (selectedIds.Any())
            {
                foreach (var selectedId in selectedIds.ToList())
                {
                    var searchedItem = ItemsSource.FirstOrDefault(i => i.BudgetID == selectedId);
                    if (searchedItem != null) SelectedItems.Add(searchedItem);
                }
            }
            else if (ItemsSource.Any())
            {
                SelectedItems.Add(ItemsSource.First());
            }
        }

        /// <summary>
        /// A null budget is ignored. Before the view has loaded, only the last budget passed in is
        /// kept.
        /// </summary>
        public void SetSelectedBudget(Budget budget)
        {
            if (budget == null) return;

            if (_viewIsLoaded)
            {
                SelectedItems.Clear();
                SelectedItems.Add(budget);
                ItemToFocus = budget;
            }
            else
            {
                _selectItemAfterViewLoade = budget;
            }
        }

        public BudgetSettings BudgetSettings { get; private set; }

        private GridSettings _settings;

        public GridSettings Settings
        {
            get { return _settings; }
            set
            {
                if (value == _settings) return;
                _settings = value;
                OnPropertyChanged();
            }
        }

        private bool _EditMode;

        public bool EditMode
        {
            get { return _EditMode; }
            set
            {
                // Turning edit mode on is refused while nothing is selected. _modifiedBudget is
                // reassigned even when edit mode is already on, which is why SetDetailsData sets
                // it to true again after the selection changes.
                if (value)
                {
                    if (!SelectedItems.Any()) return;

                    _modifiedBudget = SelectedItems.First();
                }

                if (value == _EditMode) return;

                _EditMode = value;
                // The sub-viewmodels change their read-only state only on a real transition,
                // because the equality check above returns first.
                SettingsViewModel.IsReadOnly = !value;
                CategoryViewModel.IsReadOnly = !value;
                IntervallViewModel.IsReadOnly = !value;

                OnPropertyChanged();
            }
        }

        private SettingsViewModel _settingsViewModel;

        public SettingsViewModel SettingsViewModel
        {
            get { return _settingsViewModel; }
            set
            {
                if (value == _settingsViewModel) return;
                _settingsViewModel = value;
                OnPropertyChanged();
            }
        }

        private CategoryViewModel _categoryViewModel;

        public CategoryViewModel CategoryViewModel
        {
            get { return _categoryViewModel; }
            set
            {
                if (value == _categoryViewModel) return;
                _categoryViewModel = value;
                OnPropertyChanged();
            }
        }

        private IntervallViewModel _intervallViewModel;

        public IntervallViewModel IntervallViewModel
        {
            get { return _intervallViewModel; }
            set
            {
                if (value == _intervallViewModel) return;
                _intervallViewModel = value;
                OnPropertyChanged();
            }
        }

        private Budget _modifiedBudget;

        /// <summary>
        /// Dirty if any of the three panels holds an unsaved edit.
        /// </summary>
        private bool IsBudgetDirty => SettingsViewModel.IsDirty
                                      || IntervallViewModel.IsDirty
                                      || CategoryViewModel.IsDirty
            ;

        public ObservableCollection<Budget> ItemsSource { get; set; }
        public ObservableCollection<Budget> SelectedItems { get; set; }
        private Budget _itemToFocus;

        public Budget ItemToFocus
        {
            get { return _itemToFocus; }
            set
            {
                if (value == _itemToFocus) return;
                _itemToFocus = value;
                OnPropertyChanged();
            }
        }

        private Budget _budgetToEdit;

        public Budget BudgetToEdit
        {
            get { return _budgetToEdit; }
            set
            {
                if (value == _budgetToEdit) return;
                _budgetToEdit = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The value lives in BudgetSettings, and PropertyChanged is raised on every set, even when
        /// the value is unchanged. The height and width below raise no notification at all.
        /// </summary>
        public bool DetailsVisibility
        {
            get { return BudgetSettings.IsDetailsVisible; }
            set
            {
                BudgetSettings.IsDetailsVisible = value;
                OnPropertyChanged();
            }
        }

        public DockStates DetailDockSide
        {
            get { return BudgetSettings.DetailDockSide; }
            set
            {
                BudgetSettings.DetailDockSide = value;
                OnPropertyChanged();
            }
        }

        public double PropertyGridHeight
        {
            get { return BudgetSettings.PropertyGridHeight; }
            set { BudgetSettings.PropertyGridHeight = value; }
        }

        public double PropertyGridWidth
        {
            get { return BudgetSettings.PropertyGridWidth; }
            set { BudgetSettings.PropertyGridWidth = value; }
        }

        #region events

        public event EventHandler<PropertyGridVisibleEventArgs> PropertyGridVisibleChanged;

        #endregion

        #region ICommands

        public DelegateCommand<object> ConfigDataGridCommand { get; set; }
        public DelegateCommand<object> ShowDetailsCommand { get; set; }
        public DelegateCommand<object> HideDetailsCommand { get; set; }
        public DelegateCommand<object> EditCommand { get; set; }
        public DelegateCommand<object> SaveCommand { get; set; }
        public DelegateCommand<object> CancelCommand { get; set; }
        public DelegateCommand<object> DeleteCommand { get; set; }

        #endregion

        #region ICommand methods

        /// <summary>
        /// Resolves the popup service registered under the dialog name from the container stored by
        /// Load. Only a true dialog result reapplies the column settings and persists them; false
        /// or null leaves them as they are. Any exception is logged and swallowed.
        /// </summary>
        public void ConfigDataGrid_Execute(object obj)
        {
            try
            {
                var popupservice = _container.Resolve<IPopupService>("GridColumnChooserDialog");
                if (popupservice == null) return;
                var popupargs = new PopupArgs("Budgettabelle anpassen")
                {
                    CanResize = false,
                    Icon = BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico", UriKind.RelativeOrAbsolute))
                };

                using (var viewModel = new GridColumnChooserViewModel(Settings.Columns, false))
                {
                    if (popupservice.ShowViewModelInDialog(viewModel, popupargs) == true)
                    {
                        ColumnSettingToGrid();
                        Settings.CheckSaveSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
            }
        }

        private void ShowDetails_Execute(object obj)
        {
            // Requests the opposite of the current DetailsVisibility. This method does not change
            // DetailsVisibility itself.
            PropertyGridVisibleChanged?.Invoke(this, new PropertyGridVisibleEventArgs(!DetailsVisibility));
        }

        private void HideDetails_Execute(object obj)
        {
            PropertyGridVisibleChanged?.Invoke(this, new PropertyGridVisibleEventArgs(false));
            // Leaves edit mode without calling Save or Cancel.
            EditMode = false;
        }

        private void Save_Execute(object obj)
        {
            // Writes when a panel is dirty or the unit of work reports changes to the budget
            // captured when editing began. If nothing changed, edit mode is simply left.
            if (IsBudgetDirty || DataProviderContainer.DefaultUnitOfWork.Changed(_modifiedBudget))
            {
                var factory = new BudgetFactory(_model);
                var result = factory.ModifyBudget(_modifiedBudget, CategoryViewModel, IntervallViewModel, SettingsViewModel);
                // When the factory rejects the edit, the method returns before EditMode = false,
                // so editing stays active.
                if (result == false) return;

                Save(true);
                SetDetailsData();
            }
            EditMode = false;
        }

        private void Cancel_Execute(object obj)
        {
            // Discards every pending edit in the unit of work, not just this budget's, then
            // reloads the panels from the current selection.
            Cancel();
            SetDetailsData();
            EditMode = false;
        }

        private bool Edit_CanExecute(object arg)
        {
            // Editing needs an active view and exactly one selected budget. Delete needs an active
            // view and at least one.
            return IsActive && SelectedItems != null && SelectedItems.Count == 1;
        }

        private void Edit_Execute(object obj)
        {
            if (!SelectedItems.Any()) return;

            // A second Edit while already editing does nothing, and raises no property-grid event.
            if (EditMode == false)
            {
                EditMode = true;
                PropertyGridVisibleChanged?.Invoke(this, new PropertyGridVisibleEventArgs(true));
            }
        }

        private bool Delete_CanExecute(object arg)
        {
            return IsActive && SelectedItems != null && SelectedItems.Any();
        }

        private void Delete_Execute(object obj)
        {
            if (!SelectedItems.Any()) return;

            // One selected budget gets a confirmation naming it; several get a generic one. A No
            // answer to either cancels the deletion.
            if (SelectedItems.Count() == 1 && HinweisProvider.Show(HinweisKonstanten.HSingleBudgetLoeschen, SelectedItems.First().Bezeichnung) == DialogResult.No)
            {
                return;
            }
            if (SelectedItems.Count() > 1 && HinweisProvider.Show(HinweisKonstanten.HMultiBudgetLoeschen) == DialogResult.No)
            {
                return;
            }

            // Saves, and raises DataChanged, only when the model reports a successful delete.
            if (_model.Delete(SelectedItems))
            {
                Save(true);
            }
        }

        #endregion

        #region ICommand methods

        /// <summary>
        /// Copies the selection into the panels. With zero or several selected budgets, a fresh
        /// empty Budget is shown so the panels never keep a stale one.
        /// </summary>
        private void SetDetailsData()
        {
            Budget data;
            if (SelectedItems.Count == 1)
            {
                data = SelectedItems.First();
            }
            else
            {
                data = new Budget();
            }
            SettingsViewModel.SetData(data);
            IntervallViewModel.SetData(data);
            CategoryViewModel.SetData(data, _model.Kategorien);
            BudgetToEdit = data;

            // Edit mode cannot persist once more than one budget is selected. Otherwise it follows
            // the selection: setting it again takes the budget the panels now show.
            if (EditMode && SelectedItems.Count > 1) EditMode = false;
            else if (EditMode) EditMode = true;
        }

        /// <summary>
        /// CanExecute depends on IsActive and on the selection, so this runs whenever either
        /// changes, and once on view load.
        /// </summary>
        private void RaiseCanExecutes()
        {
            EditCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
        }

        private void RaiseDataChangedEvent()
        {
            SetDetailsData();
            DataChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The prompt is skipped while Save is writing. A Yes answer saves through Save_Execute;
        /// any other answer cancels through Cancel_Execute.
        /// </summary>
        private void CheckChanges()
        {
            if (IsBudgetDirty && !_saving)
            {
                if (HinweisProvider.Show(HinweisKonstanten.HGeaenderteDatenSpeichern) == DialogResult.Yes)
                {
                    Save_Execute(null);
                }
                else
                {
                    Cancel_Execute(null);
                }
            }
        }

        #region global save and cancel 

        private bool _saving;
        private bool _isActive;

        /// <summary>
        /// _saving is reset in a finally block. If the unit-of-work save throws, the exception
        /// propagates and DataChanged is not raised. Without a unit of work, nothing is written,
        /// but the event is still raised when requested.
        /// </summary>
        private void Save(bool raiseEvent)
        {
            try
            {
                if (DataProviderContainer.DefaultUnitOfWork != null)
                {
                    _saving = true;
                    DataProviderContainer.DefaultUnitOfWork.Save();
                }
            }
            finally
            {
                _saving = false;
            }

            if (raiseEvent)
            {
                RaiseDataChangedEvent();
            }
        }

        private void Cancel()
        {
            if (DataProviderContainer.DefaultUnitOfWork != null)
            {
                DataProviderContainer.DefaultUnitOfWork.CancelEdit();
            }
        }

        #endregion

        #endregion

        #region Events Handling

        /// <summary>
        /// By the time this runs, the selection has already changed. A save from the prompt still
        /// targets the earlier budget, because Save_Execute uses _modifiedBudget, which was
        /// captured when editing began. The panels are loaded from the new selection only after the
        /// prompt has been answered.
        /// </summary>
        void OnSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCanExecutes();
            try
            {
                CollectionChanging = true;
                CheckChanges();
            }
            finally
            {
                CollectionChanging = false;
            }
            SetDetailsData();
        }

        /// <summary>
        /// Replays a selection that was parked before the view loaded, opens the details panel for
        /// it, and then clears the parked budget so this runs only once.
        /// </summary>
        public void OnViewLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            RaiseCanExecutes();
            _viewIsLoaded = true;
            if (_selectItemAfterViewLoade != null)
            {
                SetSelectedBudget(_selectItemAfterViewLoade);
                PropertyGridVisibleChanged?.Invoke(this, new PropertyGridVisibleEventArgs(true));
                _selectItemAfterViewLoade = null;
            }
        }

        #endregion

        /// <summary>
        /// Every set refreshes the command states and raises PropertyChanged. Deactivating also
        /// persists the grid settings through CheckSaveSettings.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                RaiseCanExecutes();
                if (!IsActive)
                {
                    Settings.CheckSaveSettings();
                }
                OnPropertyChanged();
            }
        }

        #region Dispose Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// Only the disposing path detaches the category and selection handlers. The finalizer path
        /// just marks the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_model != null)
                    {
                        _model.Kategorien.ObjectSetChanged -= OnKategorienObjectSetChanged;
                    }

                    if (SelectedItems != null)
                    {
                        SelectedItems.CollectionChanged -= OnSelectedItems_CollectionChanged;
                    }
                }

                _disposed = true;
            }
        }

        ~BudgetOverviewViewModel()
        {
            Dispose(false);
        }

        #endregion
    }
}
