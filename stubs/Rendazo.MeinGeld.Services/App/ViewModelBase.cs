// Stand-in for the program's services library (outside code, not in this repository): base of the module view models;
// keeps the container and the default unit of work, and runs actions stored while inactive on the next activation.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.Utils.Classes.BaseClasses;
using Unity;

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public class ViewModelBase : NotifyPropertyChanged, IActiveAware, IDisposable
    {
        private readonly List<StoreActionInfo> _storedActions = new List<StoreActionInfo>();
        private bool _isActive;

        public ViewModelBase(IUnityContainer container)
        {
            Container = container;
            Register();
        }

        public event EventHandler IsActiveChanged;

        public IUnityContainer Container { get; }

        public IUnitOfWork UnitOfWork => DataProviderContainer.DefaultUnitOfWork;

        public string ModuleApplicationName { get; set; }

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
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
                OnIsActiveChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void Register()
        {
        }

        /// <summary>
        /// Runs the stored actions, in the order stored, once the view model is active.
        /// </summary>
        protected virtual void OnIsActiveChanged(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            var actions = _storedActions.ToArray();
            _storedActions.Clear();
            foreach (var info in actions)
            {
                info.Action();
            }
        }

        /// <summary>
        /// Keeps the action for the next activation; replace drops an equal action stored before.
        /// </summary>
        protected void StoreAction(StoreActionInfo info, bool replace)
        {
            if (replace)
            {
                _storedActions.RemoveAll(a => Equals(a.Action, info.Action));
            }

            _storedActions.Add(info);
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
                _storedActions.Clear();
            }
        }
    }
}
