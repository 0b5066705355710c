/*
 * Prism module entry point. When the module is initialized, it hands its injected
 * BudgetverwaltungModuleApplication to the application model as a main module application, and
 * that is the module's only start-up work.
 */
using Rendazo.ApplicationModel;
using Microsoft.Practices.Prism.Modularity;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung
{
    public class BudgetverwaltungModule : IModule
    {
        #region Private Felder
        private readonly IApplicationModel _applicationModel;
        private readonly BudgetverwaltungModuleApplication _budgetverwaltungModuleApplication;
        #endregion

        #region Zusammenbau

        /// <summary>
        /// Both dependencies come from the container, so the controller's constructor has already
        /// run and done its registrations before Initialize is called.
        /// </summary>
        public BudgetverwaltungModule(IApplicationModel applicationModel, BudgetverwaltungModuleApplication moduleApplication)
        {
            _applicationModel = applicationModel;
            _budgetverwaltungModuleApplication = moduleApplication;
        }

        #endregion

        #region Interfacemember

        public void Initialize()
        {
            _applicationModel.AddMainModuleApplication(_budgetverwaltungModuleApplication);
        }

        #endregion
    }
}
