// Stand-in for the program's database access layer (outside code, not in this repository): the unit-of-work contract,
// the live entity sets with their change event, and the static container that hands out the default unit of work.
using System;
using System.Collections.Generic;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;

namespace Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces
{
    public interface IUnitOfWork
    {
        event EventHandler Saved;

        /// <summary>A new entity, added now and stored with the next Save.</summary>
        T CreateObject<T>() where T : class, new();

        void Save();

        /// <summary>Undoes every change since the last Save: added, deleted and modified entities and their collections.</summary>
        void CancelEdit();

        bool Changed();

        bool Changed(object entity);

        /// <summary>The current entities of the type.</summary>
        IEnumerable<T> GetRepository<T>() where T : class;

        IActiveEntities<T> GetActiveEntities<T>() where T : class;

        void Delete(object entity);
    }

    public interface IActiveEntities<T> : IEnumerable<T>
    {
        /// <summary>Raised on Save, once per kind of change.</summary>
        event ObjectSetChangedEventHandler<T> ObjectSetChanged;

        void Delete(T entity);
    }

    public delegate void ObjectSetChangedEventHandler<T>(IActiveEntities<T> activeEntities, ObjectSetChangedEventArgs e);

    public static class DataProviderContainer
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static IUnitOfWork DefaultUnitOfWork { get; set; }

        public static void Register<T>(T instance)
        {
            Instances[typeof(T)] = instance;
        }

        /// <summary>The registered instance, or null when none is registered.</summary>
        public static T Resolve<T>()
        {
            return Instances.TryGetValue(typeof(T), out var instance) ? (T)instance : default(T);
        }
    }
}

namespace Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces
{
    public enum ObjectSetChangedTypes
    {
        Added,
        Deleted,
        Modified
    }

    public class ObjectSetChangedEventArgs : EventArgs
    {
        public ObjectSetChangedEventArgs(ObjectSetChangedTypes objectSetChangedType)
        {
            ObjectSetChangedType = objectSetChangedType;
        }

        public ObjectSetChangedTypes ObjectSetChangedType { get; }
    }
}
