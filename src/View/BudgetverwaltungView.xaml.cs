/*
 * Code-behind for the budget screen. It passes the view's load and focus events to the overview
 * view model and shows or hides the details panel when that view model raises
 * PropertyGridVisibleChanged. It keeps the details panel's width as a share of the overview grid's
 * width, stored in the view model's PropertyGridWidth, so the width is a fraction rather than
 * pixels. Because the subscription follows DataContextChanged, only the current overview view
 * model is listened to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.Interface;
using Rendazo.MeinGeld.Modules.Budgetverwaltung.ViewModel;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.View
{
    /// <summary>
    /// The budget screen: filter bar, tool bar, the overview with its details and the cashflow table.
    /// </summary>
    public partial class BudgetverwaltungView : UserControl, IBudgetverwaltungView
    {
        public BudgetverwaltungView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private BudgetOverviewViewModel Overview => (DataContext as BudgetverwaltungViewModel)?.OverviewViewModel;

        /// <summary>
        /// The old view model is unsubscribed so that only the current overview's visibility
        /// changes reach this view. The Overview property already reads the new DataContext at this
        /// point.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldOverview = (e.OldValue as BudgetverwaltungViewModel)?.OverviewViewModel;
            if (oldOverview != null)
            {
                oldOverview.PropertyGridVisibleChanged -= OnPropertyGridVisibleChanged;
            }

            if (Overview != null)
            {
                Overview.PropertyGridVisibleChanged += OnPropertyGridVisibleChanged;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Overview?.OnViewLoaded(sender, e);
        }

        /// <summary>The details panel takes its stored share of the overview's width.</summary>
        private void OverviewGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // A zero ActualWidth before layout would give a zero width, so the stored share is
            // applied only once the grid has a size. For example, a share of 0.3 in a 1000 px grid
            // gives a 300 px panel.
            if (Overview != null && OverviewGrid.ActualWidth > 0)
            {
                DetailsPanel.Width = Overview.PropertyGridWidth * OverviewGrid.ActualWidth;
            }
        }

        /// <summary>Dragging the panel's inner edge resizes it and stores its new share of the overview's width.</summary>
        private void DetailsEdge_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Overview == null || OverviewGrid.ActualWidth <= 0)
            {
                return;
            }

            // The panel sits on the right, so dragging its edge left (a negative HorizontalChange)
            // widens it. The width is kept between 50 px and the grid's width. For example, 300 px
            // dragged by -40 becomes 340 px, stored as 0.34 of a 1000 px grid.
            DetailsPanel.Width = Math.Min(OverviewGrid.ActualWidth, Math.Max(50, DetailsPanel.ActualWidth - e.HorizontalChange));
            Overview.PropertyGridWidth = DetailsPanel.Width / OverviewGrid.ActualWidth;
        }

        private void DetailsEditor_OnGotFocus(object sender, RoutedEventArgs e)
        {
            Overview?.OnPropertyGridGotFocus(sender, e);
        }

        private void OnPropertyGridVisibleChanged(object sender, PropertyGridVisibleEventArgs e)
        {
            // The event's sender is the overview view model, which turns the panel's visibility on
            // or off itself.
            var overview = sender as BudgetOverviewViewModel;
            if (overview != null)
            {
                overview.DetailsVisibility = e.IsVisible;
            }
        }
    }
}
