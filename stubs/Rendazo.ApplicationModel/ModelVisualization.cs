// Stand-in for the host's application model (outside code, not in this repository): which view shows which view model.
using System;
using System.Collections.Generic;

namespace Rendazo.ApplicationModel.ModelVisualization
{
    public interface IModelVisualizationRegistry
    {
        void Register<TViewModel, TView>();

        Type GetViewType(Type viewModelType);
    }

    public class ModelVisualizationRegistry : IModelVisualizationRegistry
    {
        private readonly Dictionary<Type, Type> _viewTypes = new Dictionary<Type, Type>();

        public void Register<TViewModel, TView>()
        {
            _viewTypes[typeof(TViewModel)] = typeof(TView);
        }

        /// <summary>
        /// The view type registered for the view model type, or null.
        /// </summary>
        public Type GetViewType(Type viewModelType)
        {
            Type viewType;
            return _viewTypes.TryGetValue(viewModelType, out viewType) ? viewType : null;
        }
    }
}
