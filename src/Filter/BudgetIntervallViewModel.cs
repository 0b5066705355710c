/*
 * Offers the budget interval choices for the filter bar as a single-selection list built from the
 * BudgetIntervall enum, with display names from EnumHelper.ConvertEnumToString. The constructor
 * preselects the item matching the given interval. Every SelectedItem assignment sets DisplayText
 * to that item's Header before notifying. BudgetIntervallItem pairs each enum value with its
 * label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter
{
   public class BudgetIntervallViewModel : NotifyPropertyChanged, IFilterBarItem
   {
      private object _selectedItem;
      private List<BudgetIntervallItem> _itemsSource;
      private bool _isPopupOpen;
      private string _displayText;
      private bool _isActive;

      public BudgetIntervallViewModel(BudgetIntervall toSelect)
      {
         LoadItems();
         // FirstOrDefault yields null when toSelect is Unbekannt, Unspezifiziert or otherwise not
         // in the list, which leaves DisplayText empty.
         SelectedItem = ItemsSource.FirstOrDefault(i => i.Intervall == toSelect);
         SetDisplayText();
      }

      public object SelectedItem
      {
         get => _selectedItem;
         set
         {
            // There is no equality check. DisplayText is updated first, so handlers of this
            // notification already see the new text.
            _selectedItem = value;
            SetDisplayText();
            OnPropertyChanged();
         }
      }

      public FilterTypes FilterType => FilterTypes.BudgetIntervall;

      public IEnumerable<object> Items => ItemsSource;

      public bool SelectedItemChangedHandled => true;

      public List<BudgetIntervallItem> ItemsSource
      {
         get => _itemsSource;
         set
         {
            if (Equals(value, _itemsSource))
               return;
            _itemsSource = value;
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

      public bool IsActive
      {
         get => _isActive;
         set
         {
            _isActive = value;
            OnPropertyChanged();
         }
      }

      private void LoadItems()
      {
         // This is a plain List, so items added after this assignment raise no collection
         // notification. The list is filled completely within this method.
         ItemsSource = new List<BudgetIntervallItem>();
         // The order follows the numeric enum values as Enum.GetValues returns them.
         // An aliased value (see BudgetIntervall) is listed once.
         foreach (BudgetIntervall intervall in Enum.GetValues(typeof(BudgetIntervall)).Cast<BudgetIntervall>().Distinct())
         {
            switch (intervall)
            {
               case BudgetIntervall.Unbekannt:
               case BudgetIntervall.Unspezifiziert:
                  continue; // Keine Eintrag für diese beiden.
               default:
                  ItemsSource.Add(new BudgetIntervallItem {Intervall = intervall, Header = EnumHelper.ConvertEnumToString(intervall)});
                  break;
            }
         }
      }
      
      private void SetDisplayText()
      {
         var item = SelectedItem as BudgetIntervallItem;
         // A null selection, or one that is not a BudgetIntervallItem, clears the text rather than
         // throwing.
         if (item == null)
         {
            DisplayText = string.Empty;
            return;
         }

         DisplayText = item.Header;
      }
   }

   public class BudgetIntervallItem
   {
      public BudgetIntervall Intervall { get; set; }
      public string Header { get; set; }
   }
}
