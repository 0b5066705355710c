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

        // The bar shows this item as a choice of its Items, hidden while IsActive is false; nothing binds the other two.
        public bool IsActive { get; set; }

        public string DisplayText { get; set; }

        public bool IsPopupOpen { get; set; }

        /// <summary>Loads the Zeitraum rows; the parameter is not needed here.</summary>
        public void Init(object parameter)
        {
            _zeitraeume = DataProviderContainer.DefaultUnitOfWork.GetRepository<Zeitraum>().ToList();
            OnPropertyChanged(nameof(Items));
        }

        internal Zeitraum Find(int zeitraumId) => _zeitraeume.FirstOrDefault(z => z.ZeitraumID == zeitraumId);
    }
}
