// Stand-in for the program's UI.Controls library (outside code, not in this repository): its WPF controls, the
// grid that lays out its columns from column settings, and the tree walk GetParent.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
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

    /// <summary>The program's grid; with ColumnSettings it makes one column per (visible) setting, in order.</summary>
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

        private void OnColumnSettingsChanged()
        {
            ReplaceColumns((ColumnSettings ?? new RendazoGridColumnSettings()).Select(s =>
                new GridDataColumn { FieldName = s.FieldName, Header = s.Header, Width = s.Width }));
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
