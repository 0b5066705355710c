/*
 * Builds a budget-versus-actual grid with one name column plus one column per display period, and
 * one row per budget holding planned (Soll) and booked (Ist) amounts for each period.
 * FilterItemsSource stores the time range and filters and calls ReloadData. ReloadData waits until
 * IsActive is true, asks BudgetModel for the calculated budgets, builds columns and then rows, and
 * restores the earlier focus. ColumnFocused loads the bookings of a focused cell into an embedded
 * drill-down booking grid, whose Edit event opens the first selected booking. LastFocusedData and
 * _lockColumnFocus carry the focus across reload, restore and focus handling, and width changes
 * are written into BudgetSettings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.Buchungsgrid.Configuration;
using Rendazo.MeinGeld.Services.Buchungsgrid.ViewModel;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.BaseClasses;
using Rendazo.Utils.Interfaces;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel
{
   public class BudgetGridViewModel : NotifyPropertyChanged, IDisposable
   {
      private List<BudgetRow> _itemsSource;
      private BudgetRow _selectedItem;
      private double _sollIstHeaderWidth;
      private List<BudgetColumn> _columnCollection;
      private BudgetIntervall _anzeigeIntervall;
      private bool _isActive;
      /// <summary>
      /// True while ReloadData replaces rows and columns, so focus events raised meanwhile are
      /// ignored by ColumnFocused; RestoreLastFocusedData clears it in its finally block.
      /// </summary>
      private bool _lockColumnFocus;
      /// <summary>
      /// Remembers a reload that was requested while the view was inactive; the IsActive setter
      /// runs it once on activation.
      /// </summary>
      private bool _reloadDataWhenActive;
      private bool _disposed;

      public BudgetModel Model { get; private set; }
      public Zeitraum AktuellerZeitraum { get; private set; }
      public bool NurVerfehlte { get; private set; }
      public IList<BudgetFilterEnum> BudgetFilterItems { get; private set; }
      public Waehrung Hauswaehrung { get; private set; }
      public BudgetSettings Settings { get; private set; }

      public IUnitOfWork UnitOfWork { get; private set; }
      public BudgetGridFocusedData LastFocusedData { get; private set; }

      /// <summary>
      /// Konstruktor
      /// </summary>
      /// <param name="unitOfWork"></param>
      public BudgetGridViewModel(IUnitOfWork unitOfWork)
      {
         // Settings is created before ColumnWidth and AnzeigeIntervall are set, because both
         // setters write into it. ColumnWidth then reaches UpdateColumnWidth, which returns at
         // once because no columns exist yet.
         UnitOfWork = unitOfWork;
         Hauswaehrung = DataProviderContainer.Resolve<IWaehrungsCache>().Hauswaehrung;
         Model = new BudgetModel();
         Settings = new BudgetSettings();
         ColumnWidth = Settings.CashflowColumnWidth;
         AnzeigeIntervall = Settings.AnzeigeIntervall;

         // Must run after UnitOfWork is assigned, since the drill-down grid is initialised with
         // it.
         InitDrillDownGrid();
      }

      public List<BudgetRow> ItemsSource
      {
         get => _itemsSource;
         set
         {
            _itemsSource = value;
            // A null property name notifies bindings that every property may have changed.
            OnPropertyChanged(null);
         }
      }

      public BudgetRow SelectedItem
      {
         get => _selectedItem;
         set
         {
            if (_selectedItem != value)
            {
               _selectedItem = value;
               OnPropertyChanged(null);
            }
         }
      }

      public int AnzahlBuchungen { get; private set; }

      /// <summary>
      /// Stored as SollIstHeaderWidth minus 10: setting 120 stores 110, and reading gives 120
      /// again.
      /// </summary>
      public double ColumnWidth
      {
         get => SollIstHeaderWidth + 10;
         set => SollIstHeaderWidth = value - 10;
      }

      public double SollIstHeaderWidth
      {
         get => _sollIstHeaderWidth;
         set
         {
            // Differences up to 0.1 are ignored, so such changes neither notify nor resize the
            // columns.
            if (Math.Abs(_sollIstHeaderWidth - value) > .1)
            {
               _sollIstHeaderWidth = value;
               OnPropertyChanged(null);
               UpdateColumnWidth();
            }
         }
      }

      public double NameColumnWidth
      {
         get => Settings.CashflowNameColumnWidth;
         set
         {
            // The cast truncates: 150.7 is stored as 150 and read back as 150, while the name
            // column itself gets the untruncated 150.7.
            Settings.CashflowNameColumnWidth = (int)value;
            OnPropertyChanged(null);

            if (ColumnCollection == null)
               return;
            // The first entry is the name column, because CreateColumns always adds it first.
            var colName = ColumnCollection.FirstOrDefault();

            if (colName == null)
               return;

            colName.Width = value;
         }
      }

      public GridLength CashflowDetailHeight
      {
         get => new GridLength(Settings.CashflowDetailHeight);
         set
         {
            // Truncates the pixel height to an int; the getter wraps it in a new GridLength again.
            Settings.CashflowDetailHeight = (int)value.Value;
            OnPropertyChanged(null);
         }
      }

      private void UpdateColumnWidth()
      {
         // Returns before writing Settings when there are no columns, so the constructor leaves
         // the stored width untouched.
         if (ColumnCollection == null)
            return;

         Settings.CashflowColumnWidth = (int)ColumnWidth;

         foreach (var col in ColumnCollection)
         {
            // Only period columns (Index 1 and up) take the shared width; the name column keeps
            // its own.
            if (col.Index > 0)
            {
               col.Width = ColumnWidth;
            }
         }
      }

      public IList<Budget> BudgetList { get; private set; }

      public List<BudgetColumn> ColumnCollection
      {
         get => _columnCollection;
         private set
         {
            _columnCollection = value;
            OnPropertyChanged(null);
         }
      }

      public BudgetIntervall AnzeigeIntervall
      {
         get => _anzeigeIntervall;
         set
         {
            if (_anzeigeIntervall != value)
            {
               _anzeigeIntervall = value;
               Settings.AnzeigeIntervall = AnzeigeIntervall;
               OnPropertyChanged(null);

               // The setter does not reload. It marks the selected row with the name column as
               // focus target, so the next reload restores the row but does not carry over a
               // period column index whose meaning changed with the interval.
               LastFocusedData = SelectedItem != null && ColumnCollection != null
                  ? new BudgetGridFocusedData { Row = SelectedItem, Column = ColumnCollection.FirstOrDefault() }
                  : null;
            }
         }
      }

      public bool IsActive
      {
         get => _isActive;
         set
         {
            _isActive = value;
            OnPropertyChanged(null);
            // The pending flag is cleared before ReloadData runs; IsActive is already true at that
            // point, so the reload does not defer itself again.
            if (value && _reloadDataWhenActive)
            {
               _reloadDataWhenActive = false;
               ReloadData();
            }
         }
      }

      public void FilterItemsSource(Zeitraum zeitraum, IEnumerable<BudgetFilterEnum> budgetFilterItems)
      {
         AktuellerZeitraum = zeitraum;
         // budgetFilterItems must not be null; ToList takes a separate list that ReloadData reads
         // later.
         BudgetFilterItems = budgetFilterItems.ToList();

         ReloadData();
      }

      //---> Rows
      private void ReloadData()
      {
         // While inactive, only a reload is noted; it runs when IsActive becomes true.
         if (!IsActive)
         {
            _reloadDataWhenActive = true;
            return;
         }

         try
         {
            // The focus is captured before rows are replaced. The drill-down selection is copied
            // into a new list, because ColumnFocused later clears SelectedItems before
            // reselecting.
            var lastSelectedData = LastFocusedData;
            if (lastSelectedData != null)
            {
               _lockColumnFocus = true;
               LastFocusedData = null;
               if (DrillDownGrid != null && DrillDownGrid.MainGridViewModel != null)
               {
                  lastSelectedData.SelectedBuchungen = new List<Buchung>(DrillDownGrid.MainGridViewModel.SelectedItems);
               }
            }

            ItemsSource = null;

            // NurVerfehlt is not passed to the model; CreateRows applies it as a row filter
            // instead.
            NurVerfehlte = BudgetFilterItems.Contains(BudgetFilterEnum.NurVerfehlt);
            BudgetList = Model.GetCalculatedCollection(AktuellerZeitraum, BudgetFilterItems.Where(i => i != BudgetFilterEnum.NurVerfehlt)).ToList();

            var columns = CreateColumns();

            ItemsSource = CreateRows(columns);
            // Detaches the resize handler from the old first period column, which CreateColumns
            // attached, before the new columns replace it.
            if (ColumnCollection != null && ColumnCollection.Count > 1)
            {
               ColumnCollection[1].ColumnWithChanged -= OnResizeColmun;
            }

            ColumnCollection = columns;

            // Runs only after ItemsSource and ColumnCollection are both new, because it looks up
            // the row and column in them.
            RestoreLastFocusedData(lastSelectedData);
         }
         catch (Exception e)
         {
            DefaultLogging.Log(e);
         }
      }

      private List<BudgetColumn> CreateColumns()
      {
         // The range is clamped to the bookings: von is the later of the first booking and the
         // range start (a missing start means the first booking), and bis is the earlier of the
         // last booking and the range end. The loop then starts at the period start of von and
         // steps with GetNextPeriodStart while not past the period end of bis.
         var periodType = AnzeigeIntervall.MapIntervallToPeriodType();

         var vonDate = DateUtils.GetMaxDate(Model.DateFirstBuchung, AktuellerZeitraum.CalcVon ?? Model.DateFirstBuchung);

         var bisDate = DateUtils.GetMinDate(Model.DateLastBuchung, AktuellerZeitraum.CalcBis ?? Model.DateLastBuchung);

         var periodStart = DateUtils.GetPeriodStart(periodType, vonDate);

         var periodEnd = DateUtils.GetPeriodEnd(periodType, bisDate);

         var nameColumn = new BudgetColumn
         {
            //Sortierung über die 1. Spalte deaktiviert, weil Sollwert heraussortiert..
            AllowSorting = DefaultBoolean.False,
            Fieldname = "F0",
            Headername = "Bezeichnung",
            Fixed = FixedStyle.Left,
            Index = 0,
            Unbound = UnboundColumnType.String,
            AllowResizing = DefaultBoolean.True,
            SollIstColumn = false,
            DatumVon = vonDate,
            DatumBis = bisDate,
            Width = NameColumnWidth
         };

         // Bookings are filtered once to von..bis, and each period column takes its subset from
         // that list. Edge periods therefore hold only bookings inside the clamped range, even
         // when their DatumVon/DatumBis reach further.
         var buchungen = Model.FilterBuchungen(vonDate, bisDate);
         var columns = new List<BudgetColumn> { nameColumn };
         var position = 1;
         for (var i = periodStart; i <= periodEnd; i = DateUtils.GetNextPeriodStart(periodType, i))
         {
            // Fieldname and Index follow position (F1, F2, …); Index is also the slot in each
            // row's ColumnValues. Only the first period column is resizable, and its width event
            // drives all the others.
            var sollColumn = new BudgetColumn
            {
               AllowSorting = DefaultBoolean.False,
               AllowResizing = position == 1 ? DefaultBoolean.True : DefaultBoolean.False,
               Fieldname = "F" + position.ToString(CultureInfo.InvariantCulture),
               Headername = DateUtils.GetPeriodString(periodType, i),
               Index = position,
               Unbound = UnboundColumnType.Object,
               SollIstColumn = true,
               DatumVon = i,
               DatumBis = DateUtils.GetPeriodEnd(periodType, i),
               Width = ColumnWidth
            };

            if (position == 1)
            {
               sollColumn.ColumnWithChanged += OnResizeColmun;
            }

            columns.Add(sollColumn);

            sollColumn.Buchungen = Model.FilterBuchungen(buchungen, sollColumn.DatumVon, sollColumn.DatumBis);

            position++;
         }

         return columns;
      }

      private void OnResizeColmun(BudgetColumn column, double with)
      {
         // The explicit UpdateColumnWidth reapplies the width to every period column even when the
         // setter ignored the change.
         ColumnWidth = with;
         UpdateColumnWidth();
      }

      private List<BudgetRow> CreateRows(IList<BudgetColumn> columns)
      {
         // Each budget is compared by rank: faktor comes from the display interval, budgetfaktor
         // from the budget's own. When the budget ranks at or below the display, every period
         // column gets its own Soll and Ist. Monat and Quartal both rank 1, so a quarterly budget
         // in a monthly view is calculated month by month. A higher-ranked budget is shown as one
         // value spanning several columns.
         AnzahlBuchungen = 0;
         List<BudgetRow> tmpList = new List<BudgetRow>();

         var faktor = GetBudgetfaktor(AnzeigeIntervall);

         if (BudgetList == null)
            return tmpList;

         foreach (var budget in BudgetList.OrderBy(b => b.Bezeichnung))
         {
            var budgetRow = new BudgetRow(budget, columns.Count);

            var init = false;

            var budgetfaktor = GetBudgetfaktor(budget.IntervallEnum);

            BudgetColumnValue firstValueColumn = null;
            BudgetColumnValue budgetValueColumn = null;

            foreach (var column in columns)
            {
               var columnValue = budgetRow.ColumnValues[column.Index];


               // Column 0 holds the name and gathers every booking the row's value cells select;
               // its count feeds AnzahlBuchungen and its list feeds the drill-down for the name
               // column.
               if (column.Index == 0)
               {
                  columnValue.Bezeichnung = budgetRow.Budget.Bezeichnung;
                  firstValueColumn = columnValue;
                  firstValueColumn.Buchungen = new List<Buchung>();
               }
               else
               {
                  if (budgetfaktor <= faktor)
                  {
                     columnValue.Soll = Model.CalcBudgetiert(budget, true, column.DatumBis, column.DatumVon);

                     var selectedBuchungen = new List<Buchung>();
                     columnValue.Ist = Model.CalcGebuchtAsDecimal(budget, column.Buchungen, selectedBuchungen);
                     columnValue.Buchungen = selectedBuchungen;
                     columnValue.ShowIst = true;
                     columnValue.ShowSoll = true;

                     init = true;
                  }
                  else
                  {
                     // The span uses the row's PeriodType. Only a column whose DatumVon equals
                     // that period's start (and only when the budget lies entirely within the
                     // range) holds the value. Its Soll covers the whole period, and its Ist
                     // covers its own bookings plus those of each following column that starts no
                     // later than periodEnd.
                     var periodStart = DateUtils.GetPeriodStart(budgetRow.PeriodType, column.DatumVon);
                     var periodEnd = DateUtils.GetPeriodEnd(budgetRow.PeriodType, column.DatumBis);

                     if (periodStart == column.DatumVon && Model.IsBudgetKomplettInZeitraum(budget, AktuellerZeitraum))
                     {
                        budgetValueColumn = columnValue;
                        columnValue.Soll = Model.CalcBudgetiert(budget, true, periodEnd, periodStart);

                        var buchungen = column.Buchungen.ToList();
                        for (var i = column.Index + 1; i < columns.Count; i++)
                        {
                           var col = columns[i];
                           if (col.DatumVon > periodEnd)
                              break;
                           buchungen.AddRange(col.Buchungen);
                        }

                        var selectedBuchungen = new List<Buchung>();
                        columnValue.Ist = Model.CalcGebuchtAsDecimal(budget, buchungen, selectedBuchungen);
                        columnValue.Buchungen = selectedBuchungen;
                        columnValue.ShowBorder = false;
                        if (columnValue.Ist != 0 || columnValue.Soll != 0)
                        {
                           columnValue.ShowIst = true;
                           columnValue.ShowSoll = true;
                        }

                        init = true;
                     }
                     else
                     {
                        // Columns inside a span point to the owning cell through ValueColumn and
                        // stay hidden; only the column that ends the period draws a border. If no
                        // owning cell was set, ValueColumn is null.
                        columnValue.ValueColumn = budgetValueColumn;
                        columnValue.ShowIst = false;
                        columnValue.ShowSoll = false;
                        columnValue.ShowBorder = periodEnd == column.DatumBis;
                     }
                  }

                  if (firstValueColumn != null && columnValue.Buchungen != null)
                  {
                     firstValueColumn.Buchungen.AddRange(columnValue.Buchungen);
                  }

                  // Cells with zero Soll, zero Ist and no bookings are hidden entirely.
                  if (columnValue.Soll == 0 && columnValue.Ist == 0)
                  {
                     if (columnValue.Buchungen == null || columnValue.Buchungen.Count == 0)
                     {
                        columnValue.ShowSoll = false;
                        columnValue.ShowIst = false;
                     }
                  }

                  var difference = budget.GetDifferenz(columnValue.Ist, columnValue.Soll);
                  // A column covered by a longer budget period is missed when that period is.
                  columnValue.Verfehlt = columnValue.ValueColumn?.Verfehlt ?? Model.Verfehlt(budget, difference);
                  // A single column that is not missed drops the whole row when only missed
                  // budgets are shown. The walk stops there, so no later column sets init back and
                  // the row is kept only if every value column counts as missed.
                  if (NurVerfehlte && !columnValue.Verfehlt)
                  {
                     init = false;
                     break;
                  }
               }
            }

            // A row is kept only if at least one value column was calculated, so a budget with no
            // period columns is dropped.
            if (init)
            {
               tmpList.Add(budgetRow);
               AnzahlBuchungen += firstValueColumn?.Buchungen.Count ?? 0;
            }
         }

         return tmpList;
      }

      private int GetBudgetfaktor(BudgetIntervall budgetIntervall)
      {
         // Ranks display and budget intervals for CreateRows. An unlisted value throws, and the
         // exception ends in ReloadData's catch block, leaving ItemsSource null.
         switch (budgetIntervall)
         {
            case BudgetIntervall.Monat:
               return 1;
            case BudgetIntervall.Quartal:
               return 1;
            case BudgetIntervall.Halbjahr:
               return 2;
            case BudgetIntervall.Jahr:
               return 3;
            case BudgetIntervall.ZweiJahre:
               return 6;
            case BudgetIntervall.FuenfJahre:
               return 12;
            case BudgetIntervall.ZehnJahre:
               return 24;
            default:
               throw new ArgumentOutOfRangeException();
         }
      }
      //<--- Rows

      private void RestoreLastFocusedData(BudgetGridFocusedData lastFocusedData)
      {
         // Maps the saved focus onto the new data. A missing row falls back to SelectedItem, the
         // row is matched by comparing Budget with ==, and the column by Index, which requires
         // ColumnCollection to be set. It then unlocks and calls ColumnFocused, so the drill-down
         // grid is refilled and the saved bookings are reselected.
         try
         {
            if (lastFocusedData == null)
               return;

            if (lastFocusedData.Row == null)
            {
               lastFocusedData.Row = SelectedItem;
            }

            if (lastFocusedData.Row == null)
               return;

            var row = ItemsSource.FirstOrDefault(b => b.Budget == lastFocusedData.Row.Budget);
            if (row == null)
               return;

            SelectedItem = row;

            var data = new BudgetGridFocusedData { Row = row };
            if (lastFocusedData.Column != null)
            {
               data.Column = ColumnCollection.FirstOrDefault(c => c.Index == lastFocusedData.Column.Index);
            }
            data.SelectedBuchungen = lastFocusedData.SelectedBuchungen;

            _lockColumnFocus = false;
            ColumnFocused(data);
         }
         catch (Exception e)
         {
            DefaultLogging.Log(e);
         }
         finally
         {
            // Clears the lock on every path, including early returns and logged exceptions.
            _lockColumnFocus = false;
         }
      }

      public BuchungsgridViewModel<Buchung> DrillDownGrid { get; private set; }

      private void InitDrillDownGrid()
      {
         // The grid is created once per view model; Dispose detaches the Edit handler and disposes
         // it.
         DrillDownGrid = new BuchungsgridViewModel<Buchung>("BudgetCashflow");

         var config = GetDrillDownGridConfig();
         DrillDownGrid.Init(config, UnitOfWork, false);

         DrillDownGrid.MainGridViewModel.Edit += OnEditBuchung;
      }

      /// <summary>
      /// Handler für das Bearbeiten einer Buchung im Drilldowngrid.
      /// </summary>
      private void OnEditBuchung(object sender, EventArgs e)
      {
         // The busy state is pushed here and popped in finally, so it is balanced also on early
         // return or exception.
         DataProviderContainer.Resolve<IBusyStateProvider>().Push(BusyState.Default);
         try
         {
            if (DrillDownGrid != null && DrillDownGrid.MainGridViewModel != null && DrillDownGrid.MainGridViewModel.SelectedItems.Any())
            {
               var selected = DrillDownGrid.MainGridViewModel.SelectedItems.FirstOrDefault();
               if (selected == null)
                  return;

               // Only the first selected booking is opened. Buchungstyp 1 is opened through its
               // Ausgangskorb record with the same BuchungID; other types go to the booking
               // management command.
               if (selected.Buchungstyp == 1)
               {
                  var ausgangskorb = UnitOfWork.GetRepository<Ausgangskorb>().FirstOrDefault(a => a.BuchungID == selected.BuchungID);
                  PaymentTransactionCommands.OpenOnlinecenterByAusgangskorbCommand.Execute(ausgangskorb);
               }
               else
               {
                  TransactionCommands.ActivateBuchungsverwaltungByBuchung.Execute(selected);
               }
            }
         }
         catch (Exception ex)
         {
            DefaultLogging.Log(ex);
         }
         finally
         {
            DataProviderContainer.Resolve<IBusyStateProvider>().Pop(BusyState.Default, "OnEditBuchung");
         }
      }

      /// <summary>
      /// Drilldowngrid initialisieren.
      /// </summary>
      private static BuchungsgridViewModelConfig GetDrillDownGridConfig()
      {
         // Sets up a flat drill-down grid with self-update, filter and expected-booking views off,
         // a footer with sums, a context menu, and a fixed default column order.
         var config = new BuchungsgridViewModelConfig
         {
            DisableSelfUpdate = true,
            IsFlatMode = true
         };
         config.FilterConfig.IsEnable = false;
         config.ExpectedGridConfig.IsEnable = false;

         config.FooterConfig.IsEnable = true;
         config.FooterConfig.ShowSum = true;

         config.MainGridConfig.IsModule = false;
         config.MainGridConfig.ShowContextMenu = true;
         config.MainGridConfig.GridFunctions = GridFunction.Sort |
                                               GridFunction.RowHeightChange |
                                               GridFunction.ColumnConfiguration |
                                               GridFunction.AutoFilter |
                                               GridFunction.SelectColumn;
         config.MainGridConfig.DefaultRowHeight = 1;
         config.MainGridConfig.OrderColumnByDefaultColumns = true;

         config.MainGridConfig.DefaultColumns = new List<GridColumn>
         {
            GridColumn.Buchungsdatum,
            GridColumn.Textzeile,
            GridColumn.Betrag,
            GridColumn.BuchungsBezeichnung,
            GridColumn.Kontobezeichnung,
            GridColumn.KontoIBAN,
            GridColumn.Währung
         };

         return config;
      }

      /// <summary>
      /// Focus is ignored while the lock is set. A cell inside a span shows the bookings of its
      /// owning cell via ValueColumn, so every column of a multi-period budget shows the same list.
      /// The footer shows the listed count against AnzahlBuchungen.
      /// </summary>
      internal void ColumnFocused(BudgetGridFocusedData focusedData)
      {
         if (DrillDownGrid == null)
            return;

         if (_lockColumnFocus)
            return;

         try
         {
            List<Buchung> bookings = null;
            // When Column is set, Row must be non-null, because its ColumnValues are read by the
            // column Index.
            if (focusedData.Column != null)
            {
               var columnValue = focusedData.Row.ColumnValues[focusedData.Column.Index];
               if (columnValue != null)
               {
                  bookings = columnValue.ValueColumn != null ? columnValue.ValueColumn.Buchungen : columnValue.Buchungen;
               }
            }

            if (bookings == null)
               bookings = new List<Buchung>();

            DrillDownGrid.SetData(bookings);
            DrillDownGrid.FooterViewModel?.SetSelectedTransactionString(bookings.Count, AnzahlBuchungen);

            // The saved selection is applied once and then dropped, so later focus changes do not
            // reselect it. Only bookings that are both listed and saved are reselected, using
            // Buchung equality.
            if (focusedData.SelectedBuchungen != null)
            {
               DrillDownGrid.MainGridViewModel.SelectedItems.Clear();
               if (bookings.Count > 0 && focusedData.SelectedBuchungen.Count > 0)
               {
                  DrillDownGrid.MainGridViewModel.SelectedItems.AddRange(bookings.Intersect(focusedData.SelectedBuchungen));
               }

               focusedData.SelectedBuchungen = null;
            }

            // Stored so the next ReloadData can restore this cell.
            LastFocusedData = focusedData;
         }
         catch (Exception e)
         {
            DefaultLogging.Log(e);
         }
      }

      ~BudgetGridViewModel()
      {
         // From the finalizer only the disposed flag is set; managed objects are touched only on
         // explicit Dispose.
         Dispose(disposing: false);
      }

      public void Dispose()
      {
         Dispose(disposing: true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {
         // Repeated calls do nothing once disposed.
         if (_disposed)
            return;

         if (disposing && DrillDownGrid != null)
         {
            if (DrillDownGrid.MainGridViewModel != null)
            {
               DrillDownGrid.MainGridViewModel.Edit -= OnEditBuchung;
            }

            DrillDownGrid.Dispose();
         }

         _disposed = true;
      }
   }
}
