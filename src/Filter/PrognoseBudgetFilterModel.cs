/*
 * Defines the forecast budget filter on top of a multi-selection enum filter base class.
 * InitItemsSource lists the selectable PrognoseBudgetsArt options, and GetNoneType names the
 * option that means no restriction. BuildFlagForSelectedItem combines the checked options into one
 * flag value. The option for exceeded maximum budgets appears only when the license allows the
 * Prognoserechnung feature.
 */
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Base.Helper;
using Rendazo.MeinGeld.Services.FilterService.FilterBar;
using Rendazo.MeinGeld.Services.LicenseAccess;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Filter
{
   public class PrognoseBudgetFilterModel : MultiEnumFilterBaseViewModel
   {
      public PrognoseBudgetFilterModel()
      {
         ImageKey = "IMG_ZAHLUNG_24";
      }

      protected override void InitItemsSource()
      {
         ItemsSource.Add(
            new ComboBoxMenueFilterItem<object>
            {
               Header = EnumHelper.ConvertEnumToString(PrognoseBudgetsArt.AlleAnzeigen),
               Item = PrognoseBudgetsArt.AlleAnzeigen,
               Command = ChangedFilterCommand,
               IsCheckable = true
            }
         );

         // This separator entry has no Header, Item or Command, and BuildFlagForSelectedItem skips
         // it through HasSeperator.
         ItemsSource.Add(
            new ComboBoxMenueFilterItem<object>
            {
               HasSeperator = true
            }
         );

         // Without the Prognoserechnung feature this entry is never added, so its flag can never
         // be set in BuildFlagForSelectedItem.
         if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Prognoserechnung))
         {
            ItemsSource.Add(
               new ComboBoxMenueFilterItem<object>
               {
                  Header = EnumHelper.ConvertEnumToString(PrognoseBudgetsArt.NurMaxBudgetUeberschreitungenAnzeigen),
                  Item = PrognoseBudgetsArt.NurMaxBudgetUeberschreitungenAnzeigen,
                  Command = ChangedFilterCommand,
                  IsCheckable = true
               }
            );
         }
         ItemsSource.Add(
            new ComboBoxMenueFilterItem<object>
            {
               Header = EnumHelper.ConvertEnumToString(PrognoseBudgetsArt.NurVerfehlteBudgetAnzeigen),
               Item = PrognoseBudgetsArt.NurVerfehlteBudgetAnzeigen,
               Command = ChangedFilterCommand,
               IsCheckable = true
            }
         );
         ItemsSource.Add(
            new ComboBoxMenueFilterItem<object>
            {
               Header = EnumHelper.ConvertEnumToString(PrognoseBudgetsArt.ProjezierteBudgetsAnzeigen),
               Item = PrognoseBudgetsArt.ProjezierteBudgetsAnzeigen,
               Command = ChangedFilterCommand,
               IsCheckable = true
            }
         );
      }

      protected override object GetNoneType()
      {
         return PrognoseBudgetsArt.AlleAnzeigen;
      }

      protected override object BuildFlagForSelectedItem()
      {
         // Starts from zero so unchecked items add nothing. When nothing is checked, the result is
         // the zero value of PrognoseBudgetsArt.
         var result = (PrognoseBudgetsArt) 0;
         foreach (ComboBoxMenueFilterItem<object> item in ItemsSource)
         {
            // The separator's Item is null, and unboxing null to the enum would throw, so it must
            // be skipped before the cast.
            if (item.HasSeperator)
               continue;

            var enumItem = (PrognoseBudgetsArt) item.Item;
            if (item.IsChecked)
            {
               // Checked entries are OR-ed together; for example, checking
               // NurVerfehlteBudgetAnzeigen and ProjezierteBudgetsAnzeigen yields both flags
               // combined. A checked AlleAnzeigen is OR-ed in like any other entry.
               result |= enumItem;
            }
         }
         return result;
      }
   }
}
