/*
 * Code-behind for the interval grid of the budget dialog. A preview key handler on the grid closes
 * the surrounding dialog with Return or Escape when no cell is being edited. It moves focus to the
 * window when Tab is pressed in the Betrag column of the last row. Closing goes through the OK and
 * Cancel commands of the dialog's CaptureBudgetDialogViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Rendazo.ApplicationModel.Controls;
using Rendazo.UI.Controls;
using Rendazo.UI.Controls.Extensions;
using DevExpress.Xpf.Grid;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    public partial class IntervalView : UserControl
    {
        public IntervalView()
        {
            InitializeComponent();
        }

        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grid = sender as RendazoDataGridExt;
            if (grid == null)
            {
                return;
            }

            // While a cell editor is open, Return and Escape are left to the grid, so they finish
            // or cancel the cell edit instead of closing the dialog.
            if (grid.View.IsEditing == false)
            {
                if (e.Key == Key.Escape || e.Key == Key.Return)
                {
                    CloseDialog(e);
                    return;
                }
            }

            // An invalid next row handle means the focused row is the last one, so Tab would leave
            // the grid from its Betrag cell.
            if (e.Key == Key.Tab &&
                grid.CurrentColumn.Header.ToString() == "Betrag" &&
                grid.IsValidRowHandle(grid.View.FocusedRowHandle + 1) == false)
            {
                var mainWindow = this.GetParent<WindowExt>();
                if (mainWindow != null)
                {
                    mainWindow.Focus();
                }
            }
        }

        /// <summary>
        /// Return runs OkCommand and Escape runs CancelCommand, each given the window. The key is
        /// marked handled only when the window carries the expected view model; otherwise it keeps
        /// travelling.
        /// </summary>
        private void CloseDialog(KeyEventArgs e)
        {
            var dialogWindow = this.GetParent<WindowExt>();
            if (dialogWindow != null)
            {
                var vm = dialogWindow.DataContext as CaptureBudgetDialogViewModel;
                if (vm != null)
                {
                    if (e.Key == Key.Return)
                    {
                        vm.OkCommand.Execute(dialogWindow);
                    }
                    else if (e.Key == Key.Escape)
                    {
                        vm.CancelCommand.Execute(dialogWindow);
                    }

                    e.Handled = true;
                }
            }
        }
    }
}
