// Stand-in for the program's services library (outside code, not in this repository): the shared bookings grid a
// module embeds; it shows the rows it is given, keeps the selection, reports an edit request and counts in a footer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Buchungsgrid.Configuration;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.Buchungsgrid.ViewModel
{
    public class BuchungsgridViewModel<T> : NotifyPropertyChanged, IDisposable where T : class
    {
        /// <summary>The name is not needed here: the layout is fixed by the configuration (see SaveSettings).</summary>
        public BuchungsgridViewModel(string name)
        {
        }

        public BuchungsgridViewModelConfig Config { get; private set; }

        public MainGridViewModel<T> MainGridViewModel { get; private set; }

        /// <summary>Null unless the footer is enabled in the configuration.</summary>
        public FooterViewModel FooterViewModel { get; private set; }

        /// <summary>Sets the grid up; loadData fills it at once with the unit of work's entities.</summary>
        public void Init(BuchungsgridViewModelConfig config, IUnitOfWork unitOfWork, bool loadData)
        {
            Config = config;
            MainGridViewModel = new MainGridViewModel<T>();
            FooterViewModel = config.FooterConfig.IsEnable ? new FooterViewModel() : null;
            if (loadData)
                SetData(unitOfWork.GetRepository<T>());
            OnPropertyChanged(null);
        }

        /// <summary>Shows these rows; the selection starts empty.</summary>
        public void SetData(IEnumerable<T> items)
        {
            MainGridViewModel.SelectedItems.Clear();
            MainGridViewModel.Items.Clear();
            foreach (var item in items)
                MainGridViewModel.Items.Add(item);
        }

        /// <summary>The layout here is fixed by the configuration, so there is nothing to store.</summary>
        public void SaveSettings()
        {
        }

        public void Dispose()
        {
            MainGridViewModel?.SelectedItems.Clear();
            MainGridViewModel?.Items.Clear();
        }
    }

    public class MainGridViewModel<T>
    {
        public MainGridViewModel()
        {
            EditCommand = new DelegateCommand<object>(o => Edit?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Edit;

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public ObservableCollection<T> SelectedItems { get; } = new ObservableCollection<T>();

        public DelegateCommand<object> EditCommand { get; }
    }

    public class FooterViewModel : NotifyPropertyChanged
    {
        private string _text;

        public string Text
        {
            get => _text;
            private set
            {
                _text = value;
                OnPropertyChanged();
            }
        }

        public void SetSelectedTransactionString(int shown, int total)
        {
            Text = string.Format("{0} von {1} Buchungen", shown, total);
        }
    }
}
