// Stand-in for the program's services library (outside code, not in this repository): code of the bookings grid view;
// shows the configured columns and keeps the grid's selection and the view model's SelectedItems in step.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Rendazo.MeinGeld.Services.Buchungsgrid.Configuration;

namespace Rendazo.MeinGeld.Services.Buchungsgrid.View
{
    public partial class BuchungsgridView : UserControl
    {
        public static readonly DependencyProperty SelectedListProperty = DependencyProperty.Register(
            nameof(SelectedList), typeof(IList), typeof(BuchungsgridView), new PropertyMetadata(null, OnSelectedListChanged));

        private bool _syncing;

        public BuchungsgridView()
        {
            InitializeComponent();
            SetBinding(SelectedListProperty, new Binding("MainGridViewModel.SelectedItems"));
        }

        public IList SelectedList
        {
            get => (IList)GetValue(SelectedListProperty);
            set => SetValue(SelectedListProperty, value);
        }

        private static void OnSelectedListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (BuchungsgridView)d;
            if (e.OldValue is INotifyCollectionChanged oldList)
                oldList.CollectionChanged -= view.OnSelectedListCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newList)
                newList.CollectionChanged += view.OnSelectedListCollectionChanged;
            view.ShowSelection();
        }

        private void OnSelectedListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelection();

        private void ShowSelection()
        {
            if (_syncing)
                return;
            _syncing = true;
            Rows.SelectedItems.Clear();
            foreach (var item in SelectedList ?? new object[0])
                Rows.SelectedItems.Add(item);
            _syncing = false;
        }

        private void OnRowsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncing || SelectedList == null)
                return;
            _syncing = true;
            SelectedList.Clear();
            foreach (var item in Rows.SelectedItems)
                SelectedList.Add(item);
            _syncing = false;
        }

        /// <summary>Only the configured columns that the rows have are shown.</summary>
        private void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var columns = Rows.Tag as List<GridColumn>;
            e.Cancel = columns != null && columns.All(c => c.ToString() != e.PropertyName);
        }
    }
}
