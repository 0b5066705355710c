// Stand-in for the host's application model (outside code, not in this repository): shows a view model in a named region
// (a ContentControl the host registers) through the view registered for it.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Rendazo.ApplicationModel.ModelVisualization;
using Unity;

namespace Rendazo.ApplicationModel.ViewToRegionBinding
{
    public interface IViewToRegionBinder
    {
        void Add(string regionName, object viewModel, bool activate);
    }

    public class ViewToRegionBinder : IViewToRegionBinder
    {
        private readonly IUnityContainer _container;
        private readonly IModelVisualizationRegistry _registry;
        private readonly Dictionary<string, ContentControl> _regions = new Dictionary<string, ContentControl>();

        public ViewToRegionBinder(IUnityContainer container, IModelVisualizationRegistry registry)
        {
            _container = container;
            _registry = registry;
        }

        public void RegisterRegion(string regionName, ContentControl region)
        {
            _regions[regionName] = region;
        }

        /// <summary>
        /// Resolves the view by its own type (not by an interface the module registered), sets its DataContext and
        /// shows it in the region; activate also activates the view model.
        /// </summary>
        public void Add(string regionName, object viewModel, bool activate)
        {
            ContentControl region;
            if (!_regions.TryGetValue(regionName, out region))
            {
                throw new InvalidOperationException("Unbekannte Region: " + regionName);
            }

            Type viewType = _registry.GetViewType(viewModel.GetType());
            if (viewType == null)
            {
                throw new InvalidOperationException("Keine Ansicht für " + viewModel.GetType().Name);
            }

            var view = (FrameworkElement)_container.Resolve(viewType);
            view.DataContext = viewModel;
            region.Content = view;

            if (activate && viewModel is IActiveAware activeAware)
            {
                activeAware.IsActive = true;
            }
        }
    }
}
