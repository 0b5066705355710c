/*
 * Code-behind for the budget grid. It fills unbound cells from BudgetRow.ColumnValues, using the
 * number in each column's field name as the index. It pushes column widths the user has changed
 * back to BudgetGridViewModel. It reports the focused row and column to the view model whenever
 * either one changes. Each handler looks up the view model through the grid's DataContext and does
 * nothing when that is not a BudgetGridViewModel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel;
using DevExpress.Xpf.Grid;
using System.Collections.Generic;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.View
{
    /// <summary>
    /// Interaction logic for BudgetGridView.xaml.
    /// </summary>
    public partial class BudgetGridView : UserControl
    {
        /// <summary>
        /// A static placeholder shared by all instances. A cell shows it whenever its real value
        /// cannot be looked up.
        /// </summary>
        private static readonly BudgetColumnValue dummyColumnValue = new BudgetColumnValue { Bezeichnung = "n/a" };

        public BudgetGridView()
        {
            InitializeComponent();
        }
        
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (_grid == null)
                return;

            var vm = _grid.DataContext as BudgetGridViewModel;

            if (vm == null)
                return;

            // Keeps only columns whose actual width differs from the declared Width by more than
            // 0.9, then groups them by actual width. GroupBy keeps the groups in the order their
            // first column appears.
            var columnWidths = _grid.Columns.
                Where(c => Math.Abs(c.ActualWidth - c.Width.Value) > 0.9).
                GroupBy(c => c.ActualWidth).
                ToList();
                
                // A group holding several columns is passed over. The first group with a single
                // column decides the result: F1 sets ColumnWidth, F0 sets NameColumnWidth, and any
                // other name stops the search. For example, if only F0 is resized from 200 to 250,
                // NameColumnWidth becomes 250.
                foreach (var cw in columnWidths)
                {
                    if (cw.Count() == 1 && cw.First().FieldName == "F1")
                    {
                        vm.ColumnWidth = cw.Key;
                        return;
                    }

                    if (cw.Count() == 1 && cw.First().FieldName != "F0")
                        break;
                    
                    if (cw.Count() == 1 && cw.First().FieldName == "F0")
                    {
                        vm.NameColumnWidth = cw.Key;
                        return;
                    }    
                        
                }                                
            

        }

        private void _grid_OnCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                // The placeholder is set first, so each early return or caught exception below
                // still leaves a value in the cell.
                e.Value = dummyColumnValue;

                if (e.Column != null)
                {
                    try
                    {
                        var items = e.Source.ItemsSource as List<BudgetRow>;

                        if (items == null)
                            return;

                        var row = items[e.ListSourceRowIndex];

                        int i;

                        // A field name such as "F3" selects ColumnValues[3]. If the index or the
                        // row index is out of range, the exception is caught and the cell keeps
                        // the placeholder.
                        if (int.TryParse(e.Column.FieldName.Substring(1), out i))
                        {
                            var cell = row.ColumnValues[i];
                            e.Value = cell;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Called by both focus-change handlers. It sends BudgetGridFocusedData to the view model,
        /// and Column is left unset when there is no current row or no current column.
        /// </summary>
        private void SetDetailData()
        {
            var vm = _grid.DataContext as BudgetGridViewModel;

            if (vm == null)
                return;

            try
            {
                var focusedData = new BudgetGridFocusedData
                                      {
                                          Row = _grid.CurrentItem as BudgetRow
                                      };

                if (focusedData.Row == null || _grid.CurrentColumn == null)
                {
                    vm.ColumnFocused(focusedData);
                    return;
                }

                // The grid column's DataContext is expected to be a BudgetColumn; if it is
                // anything else, Column becomes null.
                focusedData.Column = _grid.CurrentColumn.DataContext as BudgetColumn;
                vm.ColumnFocused(focusedData);
            }
            catch (Exception)
            {
            }
        }

        private void GridCurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            SetDetailData();
        }
       

        private void GridCurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            SetDetailData();
        }
    }
}
