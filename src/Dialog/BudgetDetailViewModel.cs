/*
 * Holds the editable state of one budget detail row (start date, detail type, amount) for a
 * dialog, and raises change notifications through NotifyPropertyChanged so bindings update. Any
 * setter that actually changes its value clears IsNew, so a row counts as new only until the user
 * edits it. The first row has a stricter rule, because it also needs a nonzero amount. Validate
 * checks IsValid first and, only when that fails, shows a hint for the first missing field in the
 * order date, type, amount.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using Rendazo.MeinGeld.Services.Base.Classes;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.Utils.Classes.BaseClasses;

#endregion

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
   public class BudgetDetailViewModel : NotifyPropertyChanged
   {
      private bool _isNew;
      private DateTime? _startDatum;
      private BudgetDetailTyp? _budgetDetailTyp;
      private decimal _betrag;
      protected object _notused;
      private Visibility _betragVisibility;

      /// <summary>
      /// New rows start with IsNew true. It flips to false as soon as StartDatum, BudgetDetailTyp
      /// or Betrag receives a different value.
      /// </summary>
      public BudgetDetailViewModel()
      {
         _isNew = true;
      }

      public bool IsNew
      {
         get => _isNew;
         set
         {
            if (value == _isNew) return;
            _isNew = value;
            OnPropertyChanged();
         }
      }

      public DateTime? StartDatum
      {
         get => _startDatum;
         set
         {
            if (_startDatum == value)
               return;
            _startDatum = value;
            IsNew = false;
            OnPropertyChanged();
         }
      }

      public BudgetDetailTyp? BudgetDetailTyp
      {
         get => _budgetDetailTyp;
         set
         {
            if (_budgetDetailTyp == value)
               return;
            _budgetDetailTyp = value;
            IsNew = false;
            // The enum is fully qualified because the property name BudgetDetailTyp hides the enum
            // type inside this class. MaxBudget collapses the amount field, while null or any
            // other type shows it.
            BetragVisibility = _budgetDetailTyp == global::Rendazo.MeinGeld.Services.Base.Enums.BudgetDetailTyp.MaxBudget
               ? Visibility.Collapsed
               : Visibility.Visible;
            OnPropertyChanged();
         }
      }

      public decimal Betrag
      {
         get => _betrag;
         set
         {
            if (_betrag == value)
               return;
            // Negative input is stored as its magnitude, so -12.50 becomes 12.50. The equality
            // check above compares the raw value, so that input still passes the check when 12.50
            // is already stored.
            _betrag = Math.Abs(value);
            IsNew = false;
            OnPropertyChanged();
         }
      }

      public object Betrag2
      {
         // Formats the stored amount with two decimals in the current culture; for example, 1234.5
         // gives "1,234.50" under en-US.
         get => Betrag.ToString("N2", CultureInfo.CurrentCulture);
         set => _notused = value;
      }

      public Visibility BetragVisibility
      {
         get { return _betragVisibility; }
         private set
         {
            if (_betragVisibility != value)
            {
               _betragVisibility = value;
               OnPropertyChanged();
            }
         }
      }

      public bool IsFirst { get; set; }

      public bool IsValid => IsFirst ? IsFirstRowValid() : IsRowValid();

      /// <summary>
      /// Returns true without a hint when IsValid passes. Otherwise it reports only the first
      /// failing check. A non-first row with a zero amount counts as valid.
      /// </summary>
      public bool Validate()
      {
         if (IsValid)
            return true;

         if (!StartDatum.HasValue)
         {
            ShowHGueltigesDatumAngebenHint();
            return false;
         }

         if (!BudgetDetailTyp.HasValue)
         {
            ShowHGueltigeBudgetArtHint();
            return false;
         }

         if (IsFirst && Betrag == decimal.Zero)
         {
            ShowHGueltigerBetrag();
            return false;
         }

         return true;
      }

      /// <summary>
      /// Protected virtual so a subclass can replace how each hint is shown. The base versions pass
      /// the matching HinweisKonstanten key to HinweisProvider.Show.
      /// </summary>
      protected virtual void ShowHGueltigesDatumAngebenHint()
      {
         HinweisProvider.Show(HinweisKonstanten.HGueltigesDatumAngeben);
      }

      protected virtual void ShowHGueltigeBudgetArtHint()
      {
         HinweisProvider.Show(HinweisKonstanten.HGueltigeBudgetArt);
      }

      protected virtual void ShowHGueltigerBetrag()
      {
         HinweisProvider.Show(HinweisKonstanten.HGueltigerBetrag);
      }

      private bool IsRowValid()
      {
         if (StartDatum.HasValue)
         {
            if (BudgetDetailTyp.HasValue)
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Same as IsRowValid plus a nonzero amount. Because Betrag is stored as an absolute value,
      /// nonzero here means positive.
      /// </summary>
      private bool IsFirstRowValid()
      {
         if (StartDatum.HasValue)
         {
            if (BudgetDetailTyp.HasValue)
            {
               return Betrag != decimal.Zero;
            }
         }

         return false;
      }
   }
}
