/*
 * Drives the budget filter drop-down in the filter bar. It owns a BudgetFilterModel built from the
 * persisted settings, a command that reacts to clicks on entries, and a summary text. Each command
 * run either resets all entries (for Alle) or adjusts which entries are enabled. It then rebuilds
 * DisplayText, closes the popup and republishes SelectedItem. Only entries that are both checked
 * and enabled count in SelectedItem, and the same holds for most options in the summary text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.Utils.Classes.BaseClasses;
using Microsoft.Practices.Prism.Commands;
using static Rendazo.MeinGeld.Services.Base.Enums.BudgetFilterEnum;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter
{
   public class BudgetFilterViewModel : NotifyPropertyChanged, IFilterBarItem
   {
      private object _selectedItem ;
      private BudgetFilterModel _itemsSource;
      private bool _isPopupOpen;
      private string _displayText;
      public BudgetFilterViewModel(FilterPersistence filterPersistence)
      {
         // ItemsSource must exist before SetDisplayText and SetSelectedItems run, since both index
         // into it.
         ItemsSource = new BudgetFilterModel(filterPersistence);
         SetDisplayText();
         ChangedFilterCommand = new DelegateCommand<object>(ChangedFilter_Execute);
         SetSelectedItems();
      }

      private void SetSelectedItems()
      {
         // The LINQ query is deferred: it is evaluated whenever a consumer enumerates it, and
         // yields the Header values of checked and enabled entries. Reassigning it still raises
         // PropertyChanged, so bindings re-read it.
         SelectedItem = ItemsSource.Values.Where(b => b.IsChecked && b.IsEnable).Select(c => c.Header);
      }

      public object SelectedItem
      {
         get { return _selectedItem; }
         private set
         {
            // There is no equality check, so every SetSelectedItems call notifies even when the
            // selection is unchanged.
            _selectedItem = value;
            OnPropertyChanged();
         }
      }

      public FilterTypes FilterType => FilterTypes.BudgetFilter;

      public IEnumerable<object> Items => ItemsSource.Values;

      public bool SelectedItemChangedHandled => true;


      public bool IsActive { get; set; }

      public BudgetFilterModel ItemsSource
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

      public DelegateCommand<object> ChangedFilterCommand { get; set; }

      /// <summary>
      /// An argument that is not a BudgetFilterItem skips the state change but still refreshes the
      /// text, closes the popup and republishes the selection.
      /// </summary>
      private void ChangedFilter_Execute(object obj)
      {
         var item = obj as BudgetFilterItem;
         if (item != null)
         {
            if (item.Header == BudgetFilterEnum.Alle)
            {
               // Reset restores the defaults and re-enables Einmalbetraege itself, so
               // HandleEnableStates is not needed on this path.
               ItemsSource.Reset();
            }
            else
            {
               HandleEnableStates(item);
            }
         }
         SetDisplayText();
         IsPopupOpen = false;
         SetSelectedItems();
      }

      private void HandleEnableStates(BudgetFilterItem item)
      {
         var einnehmen = ItemsSource[Einnahmen];
         var ausgaben = ItemsSource[Ausgaben];
         var einmal = ItemsSource[Einmalbetraege];
         // One-off amounts can only be selected while income or expenses are shown. For example,
         // unchecking Ausgaben while Einnahmen is already unchecked sets Einmalbetraege.IsEnable
         // to false, which drops it from SelectedItem.
         if (item.Header == Einnahmen || item.Header == Ausgaben)
         {
            einmal.IsEnable = einnehmen.IsChecked || ausgaben.IsChecked;
         }
      }
      
      private void SetDisplayText()
      {
         // Each += below goes through the DisplayText setter, so bindings see intermediate values
         // while the text is being built.
         DisplayText = string.Empty;
         var nurVerfehlt = ItemsSource[NurVerfehlt];
         var ausgaben = ItemsSource[Ausgaben];
         var einnehmen = ItemsSource[Einnahmen];
         var einmal = ItemsSource[Einmalbetraege];
         var nurAktiveZeitraum = ItemsSource[NurAktivenZeitraum];

         if (nurVerfehlt.IsChecked && nurVerfehlt.IsEnable)
         {
            DisplayText = EnumHelper.ConvertEnumToString(nurVerfehlt.Header);
         }
         // Einnahmen and Ausgaben are reported by their checked state alone, since nothing in this
         // class disables them.
         if (!einnehmen.IsChecked)
         {
            if (!string.IsNullOrEmpty(DisplayText))
               DisplayText += ", ";
            DisplayText += "keine Einnahmen anzeigen";
         }
         if (!ausgaben.IsChecked)
         {
            if (!string.IsNullOrEmpty(DisplayText))
               DisplayText += ", ";
            DisplayText += "keine Ausgaben anzeigen";
         }
         // A disabled Einmalbetraege is left out even if it is unchecked. For example, with
         // Einnahmen and Ausgaben both off the text is "keine Einnahmen anzeigen, keine Ausgaben
         // anzeigen", without the one-off part.
         if (!einmal.IsChecked && einmal.IsEnable)
         {
            if (!string.IsNullOrEmpty(DisplayText))
               DisplayText += ", ";
            DisplayText += "keine Einmalbeträge anzeigen";
         }
         if (nurAktiveZeitraum.IsChecked && nurAktiveZeitraum.IsEnable)
         {
            if (!string.IsNullOrEmpty(DisplayText))
               DisplayText += ", ";
            DisplayText +="nur für aktiven Zeitpunkt anzeigen";
         }

         // This fallback applies when no part above added any text.
         if (string.IsNullOrEmpty(DisplayText))
            DisplayText = "Es ist kein Filter aktiv";
      }
   }
}
