// Stand-in for the host's application model (outside code, not in this repository): makes new objects through the container.
using Unity;

namespace Rendazo.ApplicationModel.ObjectFactory
{
    public class ObjectFactory<T>
    {
        private readonly IUnityContainer _container;

        public ObjectFactory(IUnityContainer container)
        {
            _container = container;
        }

        public T CreateNewInstance()
        {
            return _container.Resolve<T>();
        }
    }
}
