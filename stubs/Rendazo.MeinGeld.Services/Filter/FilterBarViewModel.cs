// Stand-in for the program's services library (outside code, not in this repository): the filter bar; it holds the
// filter items and reports each item's selection under the item's FilterType, at once and on every change.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rendazo.MeinGeld.Services.Interfaces;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public class FilterBarItemChangedEventArgs : EventArgs
    {
        public FilterBarItemChangedEventArgs(FilterTypes filterType, object selectedItem)
        {
            FilterType = filterType;
            SelectedItem = selectedItem;
        }

        public FilterTypes FilterType { get; }

        public object SelectedItem { get; }
    }

    public class FilterMenuItemParameter
    {
        public int ZeitraumId { get; set; }

        public int FreierZeitraumId { get; set; }
    }

    public class FilterBarViewModel
    {
        private bool _silent;

        public event EventHandler<FilterBarItemChangedEventArgs> FilterBarItemChanged;

        public ObservableCollection<IFilterBarItem> Items { get; } = new ObservableCollection<IFilterBarItem>();

        public bool IsActive { get; set; }

        /// <summary>An added item is shown until it switches itself off (IsActive false).</summary>
        public void AddCustomFilterBarItem(IFilterBarItem item)
        {
            item.IsActive = true;
            Items.Add(item);
            item.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IFilterBarItem.SelectedItem))
                    RaiseFilterBarItemChanged(item);
            };
            RaiseFilterBarItemChanged(item);
        }

        /// <summary>Selects the period with ZeitraumId, else the one with FreierZeitraumId; silent reports nothing.</summary>
        public void SetFilter(FilterTypes filterType, FilterMenuItemParameter parameter, bool silent)
        {
            var item = Items.OfType<FilterBarZeitraumMenueViewModel>().FirstOrDefault(i => i.FilterType == filterType);
            var zeitraum = item?.Find(parameter.ZeitraumId) ?? item?.Find(parameter.FreierZeitraumId);
            if (zeitraum == null)
                return;
            _silent = silent;
            try
            {
                item.SelectedItem = zeitraum;
            }
            finally
            {
                _silent = false;
            }
        }

        private void RaiseFilterBarItemChanged(IFilterBarItem item)
        {
            if (!_silent)
                FilterBarItemChanged?.Invoke(this, new FilterBarItemChangedEventArgs(item.FilterType, item.SelectedItem));
        }
    }
}
