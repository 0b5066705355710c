// Stand-in for the program's UI.Controls library (outside code, not in this repository): its WPF controls, the
// grid that lays out and sorts its columns from column settings, and the tree walk GetParent.
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using Rendazo.UI.Controls.Classes;

namespace Rendazo.UI.Controls
{
    public class RendazoMenuItem : MenuItem
    {
    }

    public class RendazoTextBox : TextBox
    {
    }

    public class RendazoScrollViewer : ScrollViewer
    {
    }

    /// <summary>
    /// The program's grid; with ColumnSettings it makes one read-only column per (visible) setting, in order, and
    /// sorts the rows by the settings with a SortIndex of 0 or more.
    /// </summary>
    public class RendazoDataGridExt : GridControl
    {
        public static readonly DependencyProperty ColumnSettingsProperty = DependencyProperty.Register("ColumnSettings",
            typeof(RendazoGridColumnSettings), typeof(RendazoDataGridExt),
            new PropertyMetadata(null, (d, e) => ((RendazoDataGridExt)d).OnColumnSettingsChanged()));

        public RendazoGridColumnSettings ColumnSettings
        {
            get => (RendazoGridColumnSettings)GetValue(ColumnSettingsProperty);
            set => SetValue(ColumnSettingsProperty, value);
        }

        /// <summary>Only a grid with column settings sorts; the others keep the order of their items.</summary>
        protected override void OnItemsShown(ItemCollection items)
        {
            if (ColumnSettings == null)
            {
                return;
            }

            items.SortDescriptions.Clear();
            foreach (var setting in ColumnSettings.Where(s => s.SortIndex >= 0).OrderBy(s => s.SortIndex))
            {
                items.SortDescriptions.Add(new SortDescription(setting.FieldName,
                    setting.SortOrder == ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
            }
        }

        private void OnColumnSettingsChanged()
        {
            ReplaceColumns((ColumnSettings ?? new RendazoGridColumnSettings()).Select(s =>
                new GridDataColumn { FieldName = s.FieldName, Header = s.Header, Width = s.Width, AllowEditing = DefaultBoolean.False }));
            ShowItems();
        }
    }

    public class RendazoTableViewExt : TableView
    {
    }
}

namespace Rendazo.UI.Controls.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>The nearest ancestor of type T (the visual parent, else the logical one), or null.</summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = element;
            while (current != null)
            {
                var parent = current is Visual || current is Visual3D ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
                if (current is T found)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
