// Stand-in for the program's services library (outside code, not in this repository): the base of a menu of flag
// entries; the none entry and the others exclude each other, and the ticked ones make the selected flag value.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public class ComboBoxMenueFilterItem<T> : NotifyPropertyChanged
    {
        private bool _isChecked;

        public string Header { get; set; }

        public T Item { get; set; }

        public ICommand Command { get; set; }

        public bool IsCheckable { get; set; }

        public bool HasSeperator { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked) return;
                _isChecked = value;
                OnPropertyChanged();
            }
        }
    }

    public abstract class MultiEnumFilterBaseViewModel : NotifyPropertyChanged
    {
        private object _selectedItem;

        protected MultiEnumFilterBaseViewModel()
        {
            ItemsSource = new ObservableCollection<ComboBoxMenueFilterItem<object>>();
            ChangedFilterCommand = new DelegateCommand<object>(ChangedFilter_Execute);
            InitItemsSource();
        }

        public ObservableCollection<ComboBoxMenueFilterItem<object>> ItemsSource { get; }

        public DelegateCommand<object> ChangedFilterCommand { get; }

        public string ImageKey { get; set; }

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        protected abstract void InitItemsSource();

        protected abstract object GetNoneType();

        protected abstract object BuildFlagForSelectedItem();

        /// <summary>Runs after the menu has toggled the entry: a ticked none entry clears the others, and the other way round.</summary>
        private void ChangedFilter_Execute(object parameter)
        {
            if (parameter is ComboBoxMenueFilterItem<object> changed && changed.IsChecked)
            {
                var changedIsNone = Equals(changed.Item, GetNoneType());
                foreach (var item in ItemsSource)
                {
                    if (!item.HasSeperator && item != changed && Equals(item.Item, GetNoneType()) != changedIsNone)
                        item.IsChecked = false;
                }
            }

            SelectedItem = BuildFlagForSelectedItem();
        }
    }
}
