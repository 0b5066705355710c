// Stand-in for the program's services library (outside code, not in this repository): base of the dialog view models;
// OK and Abbrechen close the dialog window with their result.
using System;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.Base.BaseViewModel
{
    public class DialogBaseViewModel : NotifyPropertyChanged, IDisposable
    {
        public DialogBaseViewModel()
        {
            OkCommand = new DelegateCommand<Window>(Ok_Execute);
            CancelCommand = new DelegateCommand<Window>(Cancel_Execute);
        }

        public DelegateCommand<Window> OkCommand { get; }

        public DelegateCommand<Window> CancelCommand { get; }

        public virtual void Ok_Execute(Window window)
        {
            if (window != null)
            {
                window.DialogResult = true;
            }
        }

        public virtual void Cancel_Execute(Window window)
        {
            if (window != null)
            {
                window.DialogResult = false;
            }
        }

        public void Dispose()
        {
        }
    }
}
