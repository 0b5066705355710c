// Stand-in for the host's application model (outside code, not in this repository): keeps the module applications
// and gives each one its activation cycle (first activation, activation, close) and the activity of its view models.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ViewToRegionBinding;

namespace Rendazo.ApplicationModel
{
    public interface IApplicationModel
    {
        void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication);
    }

    public class ApplicationModel : IApplicationModel
    {
        public List<ActiveAwareModuleApplicationController> MainModuleApplications { get; } = new List<ActiveAwareModuleApplicationController>();

        public void AddMainModuleApplication(ActiveAwareModuleApplicationController moduleApplication)
        {
            MainModuleApplications.Add(moduleApplication);
        }
    }

    public abstract class ActiveAwareModuleApplicationController : IDisposable
    {
        private readonly List<Action> _initializationMethods = new List<Action>();
        private readonly List<object> _viewModels = new List<object>();
        private bool _isActive;
        private bool _firstActivationDone;

        protected ActiveAwareModuleApplicationController(IViewToRegionBinder viewToRegionBinder, IEventAggregator eventAggregator)
        {
            ViewToRegionBinder = new TrackingBinder(viewToRegionBinder, _viewModels);
        }

        /// <summary>
        /// The binder handed in; it notes every view model added through it, as those are active while this is.
        /// </summary>
        public IViewToRegionBinder ViewToRegionBinder { get; }

        public abstract string Name { get; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value == _isActive)
                {
                    return;
                }

                _isActive = value;
                if (value && !_firstActivationDone)
                {
                    _firstActivationDone = true;
                    _initializationMethods.ForEach(m => m());
                    OnFirstActivation();
                }

                foreach (var activeAware in _viewModels.ToArray())
                {
                    if (activeAware is IActiveAware aware)
                    {
                        aware.IsActive = value;
                    }
                }

                if (value)
                {
                    OnActivate();
                }
            }
        }

        protected void AddInitializationMethods(params Action[] methods)
        {
            _initializationMethods.AddRange(methods);
        }

        protected virtual void OnFirstActivation()
        {
        }

        protected virtual void OnActivate()
        {
        }

        /// <summary>
        /// Deactivates and forgets the first activation and the view models, so the next activation starts anew.
        /// </summary>
        public virtual void OnClose()
        {
            IsActive = false;
            _viewModels.Clear();
            _firstActivationDone = false;
        }

        public virtual bool Validate(ValidationReason reason)
        {
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _viewModels.Clear();
            }
        }

        private class TrackingBinder : IViewToRegionBinder
        {
            private readonly IViewToRegionBinder _binder;
            private readonly List<object> _viewModels;

            public TrackingBinder(IViewToRegionBinder binder, List<object> viewModels)
            {
                _binder = binder;
                _viewModels = viewModels;
            }

            public void Add(string regionName, object viewModel, bool activate)
            {
                _binder.Add(regionName, viewModel, activate);
                if (!_viewModels.Contains(viewModel))
                {
                    _viewModels.Add(viewModel);
                }
            }
        }
    }
}
