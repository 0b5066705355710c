/*
 * Builds the fixed set of budget filter menu entries, keyed by BudgetFilterEnum, and keeps their
 * check states in step with a FilterPersistence object. Initial IsChecked values are read from the
 * persistence object. After that, a PropertyChanged subscription writes every IsChecked change on
 * an entry back to it. BudgetFilterItem is the bindable entry: IsEnable and IsChecked raise
 * notifications, and the remaining properties are plain values.
 */
#region Using Directives

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Model;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.Utils.Classes.BaseClasses;
using Microsoft.Practices.Prism.Commands;
using static Rendazo.MeinGeld.Services.Base.Enums.BudgetFilterEnum;

#endregion

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter
{
   public class BudgetFilterModel : Dictionary<BudgetFilterEnum, BudgetFilterItem>
   {
      private readonly FilterPersistence _filterPersistence;

      public BudgetFilterModel(FilterPersistence filterPersistence)
      {
         _filterPersistence = filterPersistence;
         // Alle is the only entry that is not IsCheckable and has no persisted state.
         // BudgetFilterViewModel calls Reset when it is clicked instead of toggling it.
         Add(Alle, new BudgetFilterItem {Header = Alle, HasSeperator = true});
         Add(NurVerfehlt, new BudgetFilterItem {Header = NurVerfehlt, IsCheckable = true, HasSeperator = false, IsChecked = filterPersistence.NurVerfehlt});
         Add(NurAktivenZeitraum, new BudgetFilterItem { Header = NurAktivenZeitraum, IsCheckable = true, HasSeperator = true, IsChecked = filterPersistence.NurAktiveZeitraum });
         Add(Einnahmen, new BudgetFilterItem {Header = Einnahmen, IsCheckable = true, IsChecked = filterPersistence.Einnahmen});
         Add(Ausgaben, new BudgetFilterItem {Header = Ausgaben, IsCheckable = true, IsChecked = filterPersistence.Ausgaben});
         Add(Einmalbetraege, new BudgetFilterItem {Header = Einmalbetraege, IsCheckable = true, IsChecked = filterPersistence.Einmalbetraege});
         // The object initializers set IsChecked before this subscription exists, so the values
         // read from persistence are not written back to it.
         foreach (BudgetFilterItem item in Values)
         {
            item.PropertyChanged += OnBudgetFilterItemPropertyChanged;
         }
      }

      private void OnBudgetFilterItemPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only IsChecked is persisted. IsEnable changes raise the same event but are ignored
         // here.
         if (e.PropertyName == nameof(BudgetFilterItem.IsChecked))
         {
            var item = sender as BudgetFilterItem;
            if (item == null)
               return;
            // Header identifies the entry. Alle has no branch, so its changes are never stored.
            if(item.Header == NurVerfehlt)
               _filterPersistence.NurVerfehlt = item.IsChecked;
            if(item.Header == Ausgaben)
               _filterPersistence.Ausgaben = item.IsChecked;
            if(item.Header == Einnahmen)
               _filterPersistence.Einnahmen = item.IsChecked;
            if(item.Header == Einmalbetraege)
               _filterPersistence.Einmalbetraege = item.IsChecked;
            if(item.Header == NurAktivenZeitraum)
               _filterPersistence.NurAktiveZeitraum = item.IsChecked;
         }
      }

      /// <summary>
      /// Restores the defaults: both "Nur" options off, all three amount kinds on, and entries
      /// re-enabled, including Einmalbetraege, which BudgetFilterViewModel disables when neither
      /// Einnahmen nor Ausgaben is checked. Each IsChecked that actually changes fires the handler
      /// above, so the new values are also written to persistence.
      /// </summary>
      public void Reset()
      {
         this[NurVerfehlt].IsChecked = false;
         this[NurVerfehlt].IsEnable = true;
         this[NurAktivenZeitraum].IsEnable = true;
         this[NurAktivenZeitraum].IsChecked = false;
         this[Einnahmen].IsChecked = true;
         this[Ausgaben].IsChecked = true;
         this[Einmalbetraege].IsChecked = true;
         this[Einmalbetraege].IsEnable = true;
      }
   }

   public class BudgetFilterItem : NotifyPropertyChanged
   {
      private bool _isEnable = true;

      private bool _isChecked;


      private int _height = 20;

      public bool IsEnable
      {
         get => _isEnable;
         set
         {
            if (value == _isEnable) return;
            _isEnable = value;
            OnPropertyChanged();
         }
      }

      /// <summary>
      /// Height raises no change notification, unlike IsEnable and IsChecked.
      /// </summary>
      public int Height { get => _height; set => _height = value; }
      public bool IsCheckable { get; set; }

      public bool IsChecked
      {
         get => _isChecked;
         set
         {
            // Equal values return early, so a no-op assignment raises no event and causes no
            // persistence write.
            if (value == _isChecked) return;
            _isChecked = value;
            OnPropertyChanged();
         }
      }

      public BudgetFilterEnum Header { get; set; }
      public bool HasSeperator { get; set; }


   }
}
