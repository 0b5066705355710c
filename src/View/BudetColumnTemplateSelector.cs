/*
 * Picks the cell template from the column's field name: everything after the first character is
 * parsed as an int, and values above 0 get RightTemplate. Examples: "F3" gets Right; "F0", "Name",
 * a one-character name, or an item that is not an EditGridCellData all get Left.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.View
{
    public class BudetColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LeftTemplate { get; set; }
        public DataTemplate RightTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var cell = item as EditGridCellData;
            if (cell != null && cell.Column != null && !string.IsNullOrEmpty(cell.Column.FieldName))
            {
                int i;
                if (int.TryParse(cell.Column.FieldName.Substring(1), out i))
                {
                    // BudgetColumnValues
                    if (i > 0) return RightTemplate;
                }
            }

            return LeftTemplate;
        }
    }
}
