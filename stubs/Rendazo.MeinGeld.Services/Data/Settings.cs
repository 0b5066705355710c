// Stand-in for the program's settings base classes (outside code, not in this repository): settings kept in Config
// under a module key, and grid column layouts (visibility, order, sort) stored there when they change.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Data;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.UI.Controls.Classes;

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public enum GridSortDirection
    {
        Ascending,
        Descending
    }

    public class SettingsBase
    {
        public SettingsBase(string module)
        {
            Module = module;
        }

        public string Module { get; }
    }

    /// <summary>
    /// A grid layout: the subclass creates its columns in InitColumns; each column is named after the property that
    /// holds it; the stored layout is loaded, else the subclass reads its older settings.
    /// </summary>
    public abstract class SettingsBaseV2 : SettingsBase
    {
        private const string LayoutKey = "ColumnLayout";

        protected SettingsBaseV2(string module) : base(module)
        {
            InitColumns();
            foreach (var property in GetType().GetProperties().Where(p => p.PropertyType == typeof(GridSettingItemV2)))
            {
                var column = (GridSettingItemV2)property.GetValue(this);
                if (column != null)
                    column.PropertyName = property.Name;
            }

            foreach (var column in Columns)
            {
                column.SortIndex = column.DefaultSortIndex;
                column.SortOrder = column.DefaultSortOrder;
            }

            var layout = Config.GetStringProperty(Module, LayoutKey, null);
            if (layout == null)
                ReadOldSortSettings();
            else
                Load(layout);
        }

        public List<GridSettingItemV2> Columns { get; } = new List<GridSettingItemV2>();

        protected abstract void InitColumns();

        protected virtual void ReadOldSortSettings()
        {
        }

        public void ResetSortOrder()
        {
            foreach (var column in Columns)
            {
                column.SortIndex = -1;
                column.SortOrder = ColumnSortOrder.None;
            }
        }

        /// <summary>The visible columns in their order.</summary>
        public RendazoGridColumnSettings GetColumnSettings()
        {
            var settings = new RendazoGridColumnSettings();
            settings.AddRange(Columns.Where(c => c.Visible).OrderBy(c => c.Index).Select(c => new RendazoGridColumnSetting
            {
                FieldName = c.ColumnId,
                Header = c.Header,
                SortIndex = c.SortIndex,
                SortOrder = c.SortOrder
            }));
            return settings;
        }

        /// <summary>Stores the layout when it differs from the stored one.</summary>
        public void CheckSaveSettings()
        {
            var layout = string.Join(";", Columns.Select(c => string.Join(",", c.PropertyName, c.Visible, c.Index, c.SortIndex, (int)c.SortOrder)));
            if (layout != Config.GetStringProperty(Module, LayoutKey, null))
                Config.SetProperty(Config.Scope.Current, Module, LayoutKey, layout);
        }

        private void Load(string layout)
        {
            foreach (var parts in layout.Split(';').Select(c => c.Split(',')))
            {
                var column = Columns.FirstOrDefault(c => c.PropertyName == parts[0]);
                if (column == null)
                    continue;
                column.Visible = bool.Parse(parts[1]);
                column.Index = int.Parse(parts[2], CultureInfo.InvariantCulture);
                column.SortIndex = int.Parse(parts[3], CultureInfo.InvariantCulture);
                column.SortOrder = (ColumnSortOrder)int.Parse(parts[4], CultureInfo.InvariantCulture);
            }
        }
    }

    public class GridSettingItemV2
    {
        public GridSettingItemV2(string header, bool visible, int index)
        {
            Header = header;
            Visible = visible;
            Index = index;
        }

        public string Header { get; }
        public bool Visible { get; set; }
        public int Index { get; set; }
        public bool CanSort { get; set; }
        public string ColumnId { get; set; }
        public string PropertyName { get; set; }
        public int DefaultSortIndex { get; set; } = -1;
        public ColumnSortOrder DefaultSortOrder { get; set; }
        public int SortIndex { get; set; } = -1;
        public ColumnSortOrder SortOrder { get; set; }
    }
}
