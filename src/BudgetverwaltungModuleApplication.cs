/*
 * Controls the budget module's life cycle. The constructor registers the view as a container
 * singleton, maps the view model to the view, defers creating the view model to an initialization
 * method, and hooks up the global command and the capture-budget popup. Until that initialization
 * runs, _budgetverwaltungViewModel is null. The command handler, OnFirstActivation and OnActivate
 * all dereference it, so they depend on that initialization having happened. OnClose saves the
 * settings, drops the cached view from the container and clears the view model; after that,
 * Validate falls back to the base.
 */
using System.Windows.Controls;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.ObjectFactory;
using Rendazo.ApplicationModel.Services;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Interface;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.View;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.UI.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung
{
    public class BudgetverwaltungModuleApplication : ActiveAwareModuleApplicationController
    {
        #region Private Felder
        private BudgetverwaltungViewModel _budgetverwaltungViewModel;
        /// <summary>
        /// The same instance is handed to the container registration, so OnClose can clear the
        /// cached view through it and the next resolve builds a new view.
        /// </summary>
        private ContainerControlledLifetimeManager _lifetimeManager;
        #endregion

        public BudgetverwaltungModuleApplication(IUnityContainer container, IModelVisualizationRegistry modelVisualizationRegistry, ObjectFactory<BudgetverwaltungViewModel> objectFactory, IEventAggregator eventAggregator,
                                            IViewToRegionBinder viewToRegionBinder)
            : base(viewToRegionBinder, eventAggregator)
        {
            _lifetimeManager = new ContainerControlledLifetimeManager();

            container.RegisterType<IBudgetverwaltungView, BudgetverwaltungView>(_lifetimeManager);

            // ViewModelType->ViewType
            modelVisualizationRegistry.Register<BudgetverwaltungViewModel, BudgetverwaltungView>();

            // Runs later as part of the base controller's initialization, not in the constructor,
            // so the view model field starts as null.
            AddInitializationMethods(
                () =>
                {
                    _budgetverwaltungViewModel = objectFactory.CreateNewInstance();
                }
                );

            // Mit diesem Commando wird die gesamte Ansicht aktiviert
            MainCommands.ActiveBudgetverwaltungByBudget.RegisterCommand(new Microsoft.Practices.Prism.Commands.DelegateCommand<Budget>(ActiveBudgetverwaltungByBudget_Execute));

            // Registered under the name "CaptureBudgetDialog", so consumers must resolve
            // IPopupService with that exact name.
            container.RegisterInstance<IPopupService>("CaptureBudgetDialog", new PopupService<CaptureBudgetDialog>());
        }

        /// <summary>
        /// Handler for the global MainCommands.ActiveBudgetverwaltungByBudget command. It activates
        /// the module if needed and then passes the budget, unchecked, to the view model.
        /// </summary>
        private void ActiveBudgetverwaltungByBudget_Execute(Budget obj)
        {
            if (!IsActive)
            {
                // muss immer die erste Anweisung hier oben sein, da alles hier unten bezogen auf die Aktivierung ist!
                IsActive = true;
            }

            _budgetverwaltungViewModel.SetSelectedBudget(obj);
        }

        /// <summary>
        /// Also serves as the view model's HeaderInfo and ModuleApplicationName in
        /// OnFirstActivation.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Budget";
            }
        }

        /// <summary>
        /// Puts the view model into "MainRegion" and labels it with Name.
        /// </summary>
        protected override void OnFirstActivation()
        {
            _budgetverwaltungViewModel.HeaderInfo = Name;
            _budgetverwaltungViewModel.ModuleApplicationName = Name;
            ViewToRegionBinder.Add("MainRegion", _budgetverwaltungViewModel, false);
        }

        /// <summary>
        /// The settings are saved only when the view model, its OverviewViewModel and their
        /// Settings all exist. The order matters: settings are saved before the view model
        /// reference is dropped.
        /// </summary>
        public override void OnClose()
        {
            // 3340366    BUD: Neuer Button in der Toolbar "Alles synchronisieren" (Systembolzen!!!!!)
            if (_budgetverwaltungViewModel != null && _budgetverwaltungViewModel.OverviewViewModel != null && _budgetverwaltungViewModel.OverviewViewModel.Settings != null)
                _budgetverwaltungViewModel.OverviewViewModel.Settings.CheckSaveSettings();

            //  3332509    Budget - Absturz sowie Fehlermeldung beim Einsortieren der Budgetkategorie (nur grosse Datenmengen)
            _lifetimeManager.RemoveValue();

            // Once this is null, Validate defers to the base class and no further settings save is
            // attempted.
            _budgetverwaltungViewModel = null;

            base.OnClose();
        }

        /// <summary>
        /// Builds the module's "Ansicht" menu entries again on each activation and registers them
        /// with this controller as the owner.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            var bmiList = new System.Collections.Generic.List<RendazoMenuItem>();

            var configDataGridCommand = new RendazoMenuItem
            {
                Header = "Budgettabelle anpassen",
                Command = _budgetverwaltungViewModel.OverviewViewModel.ConfigDataGridCommand
            };

            bmiList.Add(configDataGridCommand);

            // OneWay keeps the check mark following DetailsVisibility on the overview view model.
            // Clicking the item goes through ShowDetailsCommand and never writes through the
            // binding.
            var binding = new System.Windows.Data.Binding("DetailsVisibility")
            {
                Source = _budgetverwaltungViewModel.OverviewViewModel,
                Mode = System.Windows.Data.BindingMode.OneWay
            };

            var detailsVisibilityCommand = new RendazoMenuItem
            {
                Header = "Budgetdetails anzeigen",
                Command = _budgetverwaltungViewModel.OverviewViewModel.ShowDetailsCommand,
                IsCheckable = true
            };

            detailsVisibilityCommand.SetBinding(MenuItem.IsCheckedProperty, binding);

            bmiList.Add(detailsVisibilityCommand);

            var cmdParameter = new RegisterAnsichtMenuCommandParameter(this) { RendazoMenuItems = bmiList };
            MainCommands.RegisterAnsichtMenuCommand.Execute(cmdParameter);
        }

        /// <summary>
        /// Delegates to the view model while it exists, for example between initialization and
        /// OnClose.
        /// </summary>
        public override bool Validate(ValidationReason reason)
        {
            return _budgetverwaltungViewModel != null ?
                _budgetverwaltungViewModel.Validate(reason) : base.Validate(reason);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_lifetimeManager != null)
                {
                    _lifetimeManager.Dispose();
                    // Setting this to null makes a second Dispose call skip this block.
                    _lifetimeManager = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
