// Stand-in for the grid library (outside code, not in this repository): the grid's columns, its table view, the
// event arguments of the grid and the cell data handed to cell templates.
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    /// <summary>One column of a GridControl; it drives a column of the grid's inner DataGrid.</summary>
    public abstract class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = Register("FieldName", typeof(string), null, true);
        public static readonly DependencyProperty HeaderProperty = Register("Header", typeof(object), null, false);
        public static readonly DependencyProperty WidthProperty = Register("Width", typeof(GridColumnWidth), default(GridColumnWidth), false);
        public static readonly DependencyProperty UnboundTypeProperty = Register("UnboundType", typeof(UnboundColumnType), UnboundColumnType.Bound, true);
        public static readonly DependencyProperty FixedProperty = Register("Fixed", typeof(FixedStyle), FixedStyle.None, true);
        public static readonly DependencyProperty AllowResizingProperty = Register("AllowResizing", typeof(DefaultBoolean), DefaultBoolean.Default, false);
        public static readonly DependencyProperty CellTemplateSelectorProperty = Register("CellTemplateSelector", typeof(DataTemplateSelector), null, true);

        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public GridColumnWidth Width
        {
            get => (GridColumnWidth)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public UnboundColumnType UnboundType
        {
            get => (UnboundColumnType)GetValue(UnboundTypeProperty);
            set => SetValue(UnboundTypeProperty, value);
        }

        public FixedStyle Fixed
        {
            get => (FixedStyle)GetValue(FixedProperty);
            set => SetValue(FixedProperty, value);
        }

        public DefaultBoolean AllowResizing
        {
            get => (DefaultBoolean)GetValue(AllowResizingProperty);
            set => SetValue(AllowResizingProperty, value);
        }

        public DataTemplateSelector CellTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(CellTemplateSelectorProperty);
            set => SetValue(CellTemplateSelectorProperty, value);
        }

        /// <summary>The format of a bound cell's text, as a binding's StringFormat (e.g. "d" for a date).</summary>
        public string StringFormat { get; set; }

        /// <summary>False keeps the column's cells from being edited.</summary>
        public DefaultBoolean AllowEditing { get; set; }

        /// <summary>The width the column is shown with; its set width while it has not been laid out.</summary>
        public double ActualWidth => Inner != null && Inner.ActualWidth > 0 ? Inner.ActualWidth : Width.Value;

        internal GridControl Owner { get; set; }

        internal DataGridColumn Inner { get; set; }

        /// <summary>Copies header, width and resizing to the inner column.</summary>
        internal void ApplyToInner()
        {
            if (Inner == null)
            {
                return;
            }

            Inner.Header = Header;
            Inner.Width = Width.Value > 0
                ? new DataGridLength(Width.Value, Width.UnitType == GridColumnUnitType.Star ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel)
                : DataGridLength.Auto;
            Inner.CanUserResize = AllowResizing != DefaultBoolean.False;
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue, bool rebuilds)
        {
            // A change of field, kind, fixing or cell template makes the grid rebuild its columns; the others are
            // copied to the inner column.
            PropertyChangedCallback changed = rebuilds
                ? (d, e) => ((ColumnBase)d).Owner?.RebuildColumns()
                : (d, e) => ((ColumnBase)d).ApplyToInner();
            return DependencyProperty.Register(name, type, typeof(ColumnBase), new PropertyMetadata(defaultValue, changed));
        }
    }

    /// <summary>The column class the grid and XAML create.</summary>
    public class GridDataColumn : ColumnBase
    {
    }

    /// <summary>The grid's view: its edit state and the focused row.</summary>
    public class TableView : DependencyObject
    {
        public bool IsEditing { get; internal set; }

        /// <summary>The index of the current row in the items, -1 without one.</summary>
        public int FocusedRowHandle => Grid == null ? -1 : Grid.IndexOf(Grid.CurrentItem);

        internal GridControl Grid { get; set; }
    }

    public class GridColumnDataEventArgs : EventArgs
    {
        internal GridColumnDataEventArgs(GridControl source, ColumnBase column, int listSourceRowIndex, bool isGetData)
        {
            Source = source;
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            IsGetData = isGetData;
        }

        public GridControl Source { get; }

        public ColumnBase Column { get; }

        public int ListSourceRowIndex { get; }

        public bool IsGetData { get; }

        public object Value { get; set; }
    }

    public class CurrentItemChangedEventArgs : EventArgs
    {
    }

    public class CurrentColumnChangedEventArgs : EventArgs
    {
    }

    /// <summary>The content of an unbound cell: its column and value.</summary>
    public class EditGridCellData
    {
        public ColumnBase Column { get; set; }

        public object Value { get; set; }
    }
}
