// Stand-in for the program's services library (outside code, not in this repository): the contract of an item in the
// filter bar and the kinds of filter the bar reports its changes under.
using System.Collections.Generic;
using System.ComponentModel;

namespace Rendazo.MeinGeld.Services.Interfaces
{
    public enum FilterTypes
    {
        Buchungszeitraum,
        BudgetFilter,
        BudgetIntervall
    }

    public interface IFilterBarItem : INotifyPropertyChanged
    {
        FilterTypes FilterType { get; }

        IEnumerable<object> Items { get; }

        object SelectedItem { get; }

        bool SelectedItemChangedHandled { get; }

        bool IsActive { get; set; }

        string DisplayText { get; set; }

        bool IsPopupOpen { get; set; }
    }
}
