// Stand-in for the program's services library (outside code, not in this repository): the period (Zeitraum) choice of
// the filter bar, over the Zeitraum rows of the default unit of work.
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public class FilterBarZeitraumMenueViewModel : NotifyPropertyChanged, IFilterBarItem
    {
        private List<Zeitraum> _zeitraeume = new List<Zeitraum>();
        private object _selectedItem;
        private bool _isActive;
        private string _displayText;
        private bool _isPopupOpen;

        public FilterTypes FilterType => FilterTypes.Buchungszeitraum;

        public IEnumerable<object> Items => _zeitraeume;

        public bool SelectedItemChangedHandled => true;

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                DisplayText = (value as Zeitraum)?.Bezeichnung;
                OnPropertyChanged();
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value == _isActive) return;
                _isActive = value;
                OnPropertyChanged();
            }
        }

        public string DisplayText
        {
            get => _displayText;
            set
            {
                if (value == _displayText) return;
                _displayText = value;
                OnPropertyChanged();
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                if (value == _isPopupOpen) return;
                _isPopupOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Loads the Zeitraum rows; the parameter is not needed here.</summary>
        public void Init(object parameter)
        {
            _zeitraeume = DataProviderContainer.DefaultUnitOfWork.GetRepository<Zeitraum>().ToList();
            OnPropertyChanged(nameof(Items));
        }

        internal Zeitraum Find(int zeitraumId) => _zeitraeume.FirstOrDefault(z => z.ZeitraumID == zeitraumId);
    }
}
