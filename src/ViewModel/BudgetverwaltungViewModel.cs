/*
 * View model of the budget screen. It owns a BudgetModel, an overview tab, a grid tab and a filter
 * bar whose period, budget-filter and interval items decide what both tabs show. Filter changes,
 * model data changes and overview changes all end in ReloadData, which pushes the selected period
 * and filter items into the overview and the grid. _lockReloadData suppresses reloads during
 * construction and while a reload runs, and the constructor does one reload in its finally block.
 * Pending unit-of-work changes are saved when the screen is deactivated or validated.
 */
using System;
using System.Collections.Generic;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.Services;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Microsoft.Practices.Prism.Commands;
using Unity;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel
{
    public class BudgetverwaltungViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Created and disposed here. Its DataChanged event triggers reloads.
        /// </summary>
        private readonly BudgetModel _model;
        private readonly FilterPersistence _filterPersistence;
        /// <summary>
        /// True during construction and while ReloadData runs. ReloadData then returns at once, and
        /// the interval filter skips its grid reload.
        /// </summary>
        private bool _lockReloadData;
        /// <summary>
        /// Kept so TabIndexChanged can make the interval filter follow the grid tab's activity.
        /// </summary>
        private readonly BudgetIntervallViewModel _budgetIntervallViewModel;

        #endregion

        #region itor

        public BudgetverwaltungViewModel(IUnityContainer container)
            : base(container)
        {
            _model = new BudgetModel();
            // Subscribed before anything else, so data changes from the overview's Load already
            // reach this view model.
            _model.DataChanged += ModelOnDataChanged;

            OverviewViewModel = new BudgetOverviewViewModel(_model);
            OverviewViewModel.Load(container);
            OverviewViewModel.DataChanged += OnBudgetOverviewViewModel_DataChanged;

            // Filter bar items raise change events while they are set up. The lock keeps those
            // from reloading before GridViewModel exists.
            _lockReloadData = true;
            try
            {
                // Load settings before GridViewModel.
                _filterPersistence = new FilterPersistence();

                FilterBarViewModel = new FilterBarViewModel();
                FilterBarViewModel.FilterBarItemChanged += OnFilterBarItem_Changed;

                FilterBarZeitraumMenueViewModel filterzeitraumMenueViewModel = new FilterBarZeitraumMenueViewModel();
                filterzeitraumMenueViewModel.Init(null);
                FilterBarViewModel.AddCustomFilterBarItem(filterzeitraumMenueViewModel);
                // If this raises a period change, OnFilterBarItem_Changed records
                // SelectedZeitraum, but the lock stops its reload.
                SetZeitraumFilter();

                BudgetFilterViewModel filterViewModel = new BudgetFilterViewModel(_filterPersistence);
                FilterBarViewModel.AddCustomFilterBarItem(filterViewModel);

                GridViewModel = new BudgetGridViewModel(UnitOfWork);

                // The interval filter starts from the grid's initial display interval, so the grid
                // must exist first.
                _budgetIntervallViewModel = new BudgetIntervallViewModel(GridViewModel.AnzeigeIntervall);
                FilterBarViewModel.AddCustomFilterBarItem(_budgetIntervallViewModel);

                // Needs the overview, the grid and the interval filter, so it runs last.
                TabIndexChanged();
            }
            finally
            {
                // Released in finally so that exactly one reload runs once construction ends, even
                // after an exception.
                _lockReloadData = false;
                ReloadData();
            }
        }

        private void SetZeitraumFilter()
        {
            // Both the period and the free-period IDs come from persisted settings, with defaults
            // 12 and -1 when unset.
            FilterMenuItemParameter parameter = new FilterMenuItemParameter {ZeitraumId = _filterPersistence.ZeitraumFilter, FreierZeitraumId = _filterPersistence.FreierZeitraumFilter};

            FilterBarViewModel.SetFilter(FilterTypes.Buchungszeitraum, parameter, false);
        }

        /// <summary>
        /// While the screen is inactive the reload is handed to StoreAction instead of running
        /// immediately.
        /// </summary>
        private void ModelOnDataChanged(object sender, EventArgs args)
        {
            if (IsActive)
            {
                ReloadData();
            }
            else
            {
                StoreAction(new StoreActionInfo(ReloadData), true);
            }
        }

        /// <summary>
        /// At most one tab is active, and only while the screen is active: index 0 is the overview,
        /// 1 the grid, and any other index deactivates both.
        /// </summary>
        private void TabIndexChanged()
        {
            OverviewViewModel.IsActive = IsActive && SelectedTabIndex == 0;
            GridViewModel.IsActive = IsActive && SelectedTabIndex == 1;
            _budgetIntervallViewModel.IsActive = GridViewModel.IsActive;
        }

        #endregion

        #region Registration

        protected override void Register()
        {
            // The command must exist before base.Register runs.
            NewBudgetCommand = new DelegateCommand<object>(NewBudget_Execute);
            base.Register();
        }

        /// <summary>
        /// Tab activity is recomputed first. Deactivation then saves pending changes before the
        /// filter bar follows the new state.
        /// </summary>
        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            TabIndexChanged();
            if (!IsActive)
            {
                CheckDirtyDataContext();
            }

            if (FilterBarViewModel != null)
            {
                FilterBarViewModel.IsActive = IsActive;
            }

            base.OnIsActiveChanged(sender, e);
        }

        #endregion

        #region Properties

        public string HeaderInfo { get; set; }

        #region OverviewViewModel

        private BudgetOverviewViewModel _overviewViewModel;

        public BudgetOverviewViewModel OverviewViewModel
        {
            get { return _overviewViewModel; }
            set
            {
                // Equal assignments return early, so no PropertyChanged is raised for them.
                if (value == _overviewViewModel) return;
                _overviewViewModel = value;

                OnPropertyChanged("OverviewViewModel");
            }
        }

        #endregion

        #region GridViewModel

        private BudgetGridViewModel _gridViewModel;

        /// <summary>
        /// Aktuelles ViewModel.
        /// </summary>
        public BudgetGridViewModel GridViewModel
        {
            get { return _gridViewModel; }
            set
            {
                if (value == _gridViewModel) return;
                _gridViewModel = value;

                OnPropertyChanged("GridViewModel");
            }
        }

        #endregion

        #region FilterBarViewModel

        private FilterBarViewModel _filterBarViewModel;

        /// <summary>
        /// Filterleiste.
        /// </summary>
        public FilterBarViewModel FilterBarViewModel
        {
            get { return _filterBarViewModel; }
            set
            {
                if (value == _filterBarViewModel) return;
                _filterBarViewModel = value;

                OnPropertyChanged("FilterBarViewModel");
            }
        }

        #endregion

        public DelegateCommand<object> NewBudgetCommand { get; set; }

        public Zeitraum SelectedZeitraum { get; set; }

        public IEnumerable<BudgetFilterEnum> BudgetFilterItems { get; set; }

        #region SelectedTabIndex

        private int _selectedTabIndex;

        /// <summary>
        /// Aktueller TabIndex
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // No equality check here: each assignment raises PropertyChanged and recomputes
                // tab activity.
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
                TabIndexChanged();
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Saves the grid's layout settings, then any pending data changes. The result is always
        /// true, so validation never blocks.
        /// </summary>
        public override bool Validate(ValidationReason reason)
        {
            GridViewModel?.DrillDownGrid?.SaveSettings();
            return CheckDirtyDataContext();
        }

        /// <summary>
        /// Saves only when the unit of work reports changes, and always returns true.
        /// </summary>
        private bool CheckDirtyDataContext()
        {
            if (UnitOfWork.Changed())
            {
                UnitOfWork.Save();
            }
            return true;
        }

        private void ReloadData()
        {
            // Skipped while the overview is changing its collection, so a reload cannot run in the
            // middle of that change.
            if (OverviewViewModel != null && OverviewViewModel.CollectionChanging)
            {
                return;
            }

            if (_lockReloadData)
            {
                return;
            }

            // Set for the duration of the reload, so nested reload requests raised by the refresh
            // are ignored.
            _lockReloadData = true;
            try
            {
                OverviewViewModel?.FilterItemsSource(SelectedZeitraum, BudgetFilterItems);

                ReloadGridView();
            }
            finally
            {
                _lockReloadData = false;
            }
        }

        /// <summary>
        /// Refreshes only the grid. Used on its own when the display interval changes, since the
        /// overview does not depend on it.
        /// </summary>
        private void ReloadGridView()
        {
            GridViewModel?.FilterItemsSource(SelectedZeitraum, BudgetFilterItems);
        }

        #endregion

        #region Dialog

        private PopupSizeManager _budgetdialogPopupSizeManager;
        /// <summary>
        /// Created on first use, keyed "Budgetdialog" with a default size of 700 by 530.
        /// </summary>
        private PopupSizeManager BudgetdialogPopupSizeManager => 
            _budgetdialogPopupSizeManager ?? (_budgetdialogPopupSizeManager = new PopupSizeManager("Budgetdialog", 700, 530));

        /// <summary>
        /// Records the window's actual size on closing, so the next dialog opens at that size.
        /// </summary>
        void OnBudgetDialogClosing(IPopupService popupService)
        {
            if(popupService != null)
            {
                BudgetdialogPopupSizeManager.SetWindowSize(popupService.GetActualWindowSize());
            }
        }

        private void NewBudget_Execute(object obj)
        {
            // Resolved by registration name. Without a registration the command does nothing.
            IPopupService popupService = Container.Resolve<IPopupService>("CaptureBudgetDialog");

            if (popupService == null)
            {
                return;
            }

            PopupArgs popupArgsNew = new PopupArgs("Neues Budget erfassen")
                                  {
                                      CanResize = true,
                                      WindowSize = BudgetdialogPopupSizeManager.GetWindowSize(),
                                      ClosingAction = OnBudgetDialogClosing,
                                      MinSize = new System.Windows.Size(400, 460),
                                      Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
                                  };

            // The dialog view model is disposed once the dialog closes. Data is reloaded only when
            // the dialog returns true, not on false or null.
            using (CaptureBudgetDialogViewModel popupViewModel =
                new CaptureBudgetDialogViewModel(_model))
            {
                if (popupService.ShowViewModelInDialog(popupViewModel, popupArgsNew) == true)
                {
                    ReloadData();
                }
            }
        }

        #endregion

        #region Filter

        private void OnFilterBarItem_Changed(object sender, FilterBarItemChangedEventArgs e)
        {
            if (e.FilterType == FilterTypes.Buchungszeitraum)
            {
                // A selection that is not a Zeitraum sets SelectedZeitraum to null and returns
                // without a reload.
                SelectedZeitraum = e.SelectedItem as Zeitraum;
                if (SelectedZeitraum == null)
                {
                    return;
                }

                // A report-type period is also remembered as the free period.
                if (SelectedZeitraum.IstBericht == true)
                {
                    _filterPersistence.FreierZeitraumFilter = SelectedZeitraum.ZeitraumID;
                }

                // The setting is written only when the ID changes, which spares a configuration
                // write.
                if (SelectedZeitraum.ZeitraumID != _filterPersistence.ZeitraumFilter)
                {
                    _filterPersistence.ZeitraumFilter = SelectedZeitraum.ZeitraumID;
                }

                ReloadData();
            }
            else if (e.FilterType == FilterTypes.BudgetFilter)
            {
                // A selection of another type becomes null, and the reload then runs with no
                // budget filter items.
                IEnumerable<BudgetFilterEnum> userFilter = e.SelectedItem as IEnumerable<BudgetFilterEnum>;
                BudgetFilterItems = userFilter;
                ReloadData();
            }
            else if (e.FilterType == FilterTypes.BudgetIntervall)
            {
                if (GridViewModel != null)
                {
                    // An interval change touches only the grid, and during construction the grid
                    // reload is left to the final ReloadData.
                    BudgetIntervallItem item = e.SelectedItem as BudgetIntervallItem;
                    if (item != null)
                    {
                        GridViewModel.AnzeigeIntervall = item.Intervall;
                        if(!_lockReloadData)
                        {
                            ReloadGridView();
                        }
                    }
                }
            }
        }

        private void OnBudgetOverviewViewModel_DataChanged(object sender, EventArgs e)
        {
            ReloadData();
        }

        #endregion

        /// <summary>
        /// Forwards to the overview tab, which must already exist.
        /// </summary>
        public void SetSelectedBudget(Budget budget)
        {
            OverviewViewModel.SetSelectedBudget(budget);
        }

        #region Dispose

        /// <summary>
        /// The base is disposed first. Then the handlers are detached and the owned view models and
        /// model are disposed; the filter bar is only unsubscribed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (OverviewViewModel != null)
            {
                OverviewViewModel.DataChanged -= OnBudgetOverviewViewModel_DataChanged;
                OverviewViewModel.Dispose();
            }

            if (_model != null)
            {
                _model.DataChanged -= ModelOnDataChanged;
                _model.Dispose();
            }

            if (FilterBarViewModel != null)
            {
                FilterBarViewModel.FilterBarItemChanged -= OnFilterBarItem_Changed;
            }

            GridViewModel?.Dispose();
        }

        #endregion
    }
}
