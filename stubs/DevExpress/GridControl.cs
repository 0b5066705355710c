// Stand-in for the grid library (outside code, not in this repository): a plain grid control that shows and edits
// its rows through an inner WPF DataGrid; bound columns bind their field, unbound ones ask CustomUnboundColumnData.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    [ContentProperty("Columns")]
    public class GridControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = Register("ItemsSource", typeof(IEnumerable), (g, e) => g.ShowItems());
        public static readonly DependencyProperty ColumnsSourceProperty = Register("ColumnsSource", typeof(IEnumerable), (g, e) => g.GenerateColumns());
        public static readonly DependencyProperty ColumnGeneratorTemplateProperty = Register("ColumnGeneratorTemplate", typeof(DataTemplate), (g, e) => g.GenerateColumns());
        public static readonly DependencyProperty ViewProperty = Register("View", typeof(TableView), (g, e) => g.OnViewChanged(e));
        public static readonly DependencyProperty SelectedItemsProperty = Register("SelectedItems", typeof(IList), (g, e) => g.OnSelectedItemsChanged(e));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(object), typeof(GridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).OnCurrentItemChanged()));

        private static readonly ControlTemplate GridTemplate = new ControlTemplate(typeof(GridControl))
        {
            VisualTree = new FrameworkElementFactory(typeof(DataGrid), "PART_Grid")
        };

        private DataGrid _dataGrid;
        private bool _syncingSelection;
        private bool _replacingColumns;
        private ColumnBase _currentColumn;

        public GridControl()
        {
            Columns = new ObservableCollection<ColumnBase>();
            Columns.CollectionChanged += OnColumnsChanged;
            View = new TableView();
            Focusable = false;
            Template = GridTemplate;
        }

        public event EventHandler<GridColumnDataEventArgs> CustomUnboundColumnData;

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        public event EventHandler<CurrentColumnChangedEventArgs> CurrentColumnChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<ColumnBase> Columns { get; }

        /// <summary>One column per item, made from ColumnGeneratorTemplate with the item as its DataContext.</summary>
        public IEnumerable ColumnsSource
        {
            get => (IEnumerable)GetValue(ColumnsSourceProperty);
            set => SetValue(ColumnsSourceProperty, value);
        }

        public DataTemplate ColumnGeneratorTemplate
        {
            get => (DataTemplate)GetValue(ColumnGeneratorTemplateProperty);
            set => SetValue(ColumnGeneratorTemplateProperty, value);
        }

        public TableView View
        {
            get => (TableView)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        /// <summary>A list kept in step with the selected rows (several rows may be selected while it is set).</summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>The inner grid's current column; the first one while it has none.</summary>
        public ColumnBase CurrentColumn => _currentColumn ?? Columns.FirstOrDefault();

        public bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && ItemsSource != null && rowHandle < ItemsSource.Cast<object>().Count();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _dataGrid = GetTemplateChild("PART_Grid") as DataGrid;
            if (_dataGrid == null)
            {
                return;
            }

            _dataGrid.AutoGenerateColumns = false;
            _dataGrid.CanUserAddRows = false;
            _dataGrid.CanUserDeleteRows = false;
            // Users cannot sort or move columns in this stub. In the DevExpress grid, users can
            // sort by clicking a column header and can drag columns to new positions by default.
            _dataGrid.CanUserSortColumns = false;
            _dataGrid.CanUserReorderColumns = false;
            _dataGrid.CurrentCellChanged += OnCurrentCellChanged;
            _dataGrid.SelectionChanged += OnGridSelectionChanged;
            _dataGrid.BeginningEdit += OnBeginningEdit;
            _dataGrid.PreparingCellForEdit += (s, e) => SetEditing(true);
            _dataGrid.CellEditEnding += (s, e) => SetEditing(false);
            // Its cell bindings reach the row only on a commit: leaving the grid (e.g. for an OK or save button) commits.
            _dataGrid.IsKeyboardFocusWithinChanged += (s, e) => { if (!(bool)e.NewValue) _dataGrid.CommitEdit(DataGridEditingUnit.Row, true); };
            RebuildColumns();
            ShowItems();
            SyncSelectionToGrid();
            OnCurrentItemChanged();
        }

        /// <summary>Hands ItemsSource to the inner grid (a new source drops its sort), then lets a derived grid arrange the rows.</summary>
        protected void ShowItems()
        {
            if (_dataGrid == null)
            {
                return;
            }

            _dataGrid.ItemsSource = ItemsSource;
            OnItemsShown(_dataGrid.Items);
        }

        protected virtual void OnItemsShown(ItemCollection items)
        {
        }

        /// <summary>Replaces all columns at once, with a single rebuild of the inner grid.</summary>
        protected void ReplaceColumns(IEnumerable<ColumnBase> columns)
        {
            _replacingColumns = true;
            try
            {
                foreach (var column in Columns)
                {
                    column.Owner = null;
                }

                Columns.Clear();
                foreach (var column in columns)
                {
                    Columns.Add(column);
                }
            }
            finally
            {
                _replacingColumns = false;
            }

            RebuildColumns();
        }

        internal void RebuildColumns()
        {
            if (_dataGrid == null || _replacingColumns)
            {
                return;
            }

            _dataGrid.Columns.Clear();
            foreach (var column in Columns)
            {
                column.Inner = column.UnboundType == UnboundColumnType.Bound
                    ? new DataGridTextColumn { Binding = new Binding(column.FieldName) { StringFormat = column.StringFormat } }
                    : (DataGridColumn)new UnboundColumn(this, column);
                column.ApplyToInner();
                _dataGrid.Columns.Add(column.Inner);
            }

            _dataGrid.FrozenColumnCount = Columns.TakeWhile(c => c.Fixed == FixedStyle.Left).Count();
        }

        internal int IndexOf(object item)
        {
            var index = 0;
            foreach (var entry in ItemsSource ?? new object[0])
            {
                if (Equals(entry, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        internal object GetUnboundValue(ColumnBase column, object row)
        {
            var args = new GridColumnDataEventArgs(this, column, IndexOf(row), true);
            CustomUnboundColumnData?.Invoke(this, args);
            return args.Value;
        }

        private static DependencyProperty Register(string name, Type type, Action<GridControl, DependencyPropertyChangedEventArgs> changed)
        {
            return DependencyProperty.Register(name, type, typeof(GridControl),
                new PropertyMetadata(null, (d, e) => changed?.Invoke((GridControl)d, e)));
        }

        private void GenerateColumns()
        {
            if (ColumnsSource == null || ColumnGeneratorTemplate == null)
            {
                return;
            }

            var columns = new List<ColumnBase>();
            foreach (var item in ColumnsSource)
            {
                var column = (ColumnBase)ColumnGeneratorTemplate.LoadContent();
                column.DataContext = item;
                columns.Add(column);
            }

            ReplaceColumns(columns);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ColumnBase column in e.OldItems ?? new ColumnBase[0])
            {
                column.Owner = null;
            }

            foreach (ColumnBase column in e.NewItems ?? new ColumnBase[0])
            {
                column.Owner = this;
            }

            RebuildColumns();
        }

        private void OnViewChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is TableView oldView)
            {
                oldView.Grid = null;
            }

            if (e.NewValue is TableView newView)
            {
                newView.Grid = this;
            }
        }

        /// <summary>A bound cell is edited two-way; only a field with a public setter, in a column that allows it, can be edited.</summary>
        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var column = Columns.FirstOrDefault(c => c.Inner == e.Column);
            e.Cancel = column == null || column.AllowEditing == DefaultBoolean.False || e.Row.Item?.GetType().GetProperty(column.FieldName ?? string.Empty)?.GetSetMethod() == null;
        }

        private void SetEditing(bool isEditing)
        {
            if (View != null)
            {
                View.IsEditing = isEditing;
            }
        }

        /// <summary>The inner grid's current cell gives the current column and row.</summary>
        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            var column = Columns.FirstOrDefault(c => c.Inner != null && c.Inner == _dataGrid.CurrentColumn);
            var columnChanged = column != _currentColumn;
            _currentColumn = column;
            SetCurrentValue(CurrentItemProperty, _dataGrid.CurrentItem);
            if (columnChanged)
            {
                CurrentColumnChanged?.Invoke(this, new CurrentColumnChangedEventArgs());
            }
        }

        /// <summary>A row set from outside becomes the inner grid's current row (and its selection without a list).</summary>
        private void OnCurrentItemChanged()
        {
            var item = CurrentItem;
            if (_dataGrid != null && !Equals(_dataGrid.CurrentItem, item) && (item == null || _dataGrid.Items.Contains(item)))
            {
                _dataGrid.CurrentItem = item;
                if (SelectedItems == null)
                {
                    _dataGrid.SelectedItem = item;
                }

                if (item != null)
                {
                    _dataGrid.ScrollIntoView(item);
                }
            }

            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs());
        }

        private void OnSelectedItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= OnSelectedListChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += OnSelectedListChanged;
            }

            SyncSelectionToGrid();
        }

        private void OnSelectedListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncSelectionToGrid();
        }

        private void SyncSelectionToGrid()
        {
            if (_dataGrid == null || _syncingSelection)
            {
                return;
            }

            _dataGrid.SelectionMode = SelectedItems != null ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
            if (SelectedItems == null)
            {
                return;
            }

            _syncingSelection = true;
            try
            {
                _dataGrid.UnselectAll();
                foreach (var item in SelectedItems)
                {
                    if (_dataGrid.Items.Contains(item))
                    {
                        _dataGrid.SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of controls inside the cells bubble up here too.
            if (e.OriginalSource != _dataGrid || _syncingSelection || SelectedItems == null)
            {
                return;
            }

            _syncingSelection = true;
            try
            {
                foreach (var item in e.RemovedItems)
                {
                    SelectedItems.Remove(item);
                }

                foreach (var item in e.AddedItems)
                {
                    if (!SelectedItems.Contains(item))
                    {
                        SelectedItems.Add(item);
                    }
                }
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        /// <summary>A read-only column whose cells show the value CustomUnboundColumnData gives.</summary>
        private class UnboundColumn : DataGridColumn
        {
            private readonly GridControl _grid;
            private readonly ColumnBase _column;

            public UnboundColumn(GridControl grid, ColumnBase column)
            {
                _grid = grid;
                _column = column;
                // Unbound cells are always read-only in this stub, and CustomUnboundColumnData is
                // raised only to get values, with IsGetData true. The DevExpress grid also lets
                // unbound cells be edited and raises the event with IsSetData so that the handler
                // can store the new value.
                IsReadOnly = true;
            }

            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                var value = _grid.GetUnboundValue(_column, dataItem);
                if (_column.CellTemplateSelector == null)
                {
                    return new ContentPresenter { Content = value };
                }

                return new ContentPresenter
                {
                    Content = new EditGridCellData { Column = _column, Value = value },
                    ContentTemplateSelector = _column.CellTemplateSelector
                };
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                return GenerateElement(cell, dataItem);
            }
        }
    }
}
