// Stand-in for the program's database (outside code, not in this repository): an in-memory unit of work that keeps
// the entities per type, numbers new ones, and keeps the state of the last Save for Changed and CancelEdit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rendazo.MeinGeld.DatabaseAccess.RepositoryInterfaces;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Classes;

namespace Rendazo.MeinGeld.Services.PocoEntities.Datenbank
{
    public class Datenbank : IUnitOfWork
    {
        private Dictionary<Type, List<object>> _entities = new Dictionary<Type, List<object>>();
        private Dictionary<Type, List<object>> _savedEntities = new Dictionary<Type, List<object>>();
        private Dictionary<object, Dictionary<PropertyInfo, object>> _snapshots = new Dictionary<object, Dictionary<PropertyInfo, object>>();
        private readonly Dictionary<Type, IRaiseObjectSetChanged> _activeEntities = new Dictionary<Type, IRaiseObjectSetChanged>();

        public event EventHandler Saved;

        /// <summary>An entity with an int property named after its type plus "ID" gets the next free number.</summary>
        public T CreateObject<T>() where T : class, new()
        {
            var entity = new T();
            var idProperty = typeof(T).GetProperty(typeof(T).Name + "ID");
            if (idProperty != null && idProperty.PropertyType == typeof(int))
            {
                var ids = Entities(typeof(T)).Concat(Entities(typeof(T), _savedEntities)).Select(e => (int)idProperty.GetValue(e));
                idProperty.SetValue(entity, ids.DefaultIfEmpty(0).Max() + 1);
            }

            Entities(typeof(T)).Add(entity);
            return entity;
        }

        public void Save()
        {
            var changes = new List<Tuple<Type, ObjectSetChangedTypes>>();
            foreach (var type in _entities.Keys.Union(_savedEntities.Keys).ToList())
            {
                var current = Entities(type);
                var saved = Entities(type, _savedEntities);
                if (current.Any(e => !saved.Contains(e)))
                    changes.Add(Tuple.Create(type, ObjectSetChangedTypes.Added));
                if (saved.Any(e => !current.Contains(e)))
                    changes.Add(Tuple.Create(type, ObjectSetChangedTypes.Deleted));
                if (current.Any(e => _snapshots.TryGetValue(e, out var snapshot) && ((EntityBase)e).Differs(snapshot)))
                    changes.Add(Tuple.Create(type, ObjectSetChangedTypes.Modified));
            }

            FixRelations();
            _savedEntities = _entities.ToDictionary(p => p.Key, p => p.Value.ToList());
            _snapshots = _entities.Values.SelectMany(l => l).ToDictionary(e => e, e => ((EntityBase)e).TakeSnapshot());

            foreach (var change in changes)
            {
                if (_activeEntities.TryGetValue(change.Item1, out var activeEntities))
                    activeEntities.Raise(change.Item2);
            }

            Saved?.Invoke(this, EventArgs.Empty);
        }

        public void CancelEdit()
        {
            _entities = _savedEntities.ToDictionary(p => p.Key, p => p.Value.ToList());
            foreach (var snapshot in _snapshots)
            {
                ((EntityBase)snapshot.Key).Restore(snapshot.Value);
            }
        }

        public bool Changed()
        {
            return _entities.Values.SelectMany(l => l).Concat(_snapshots.Keys).Any(Changed);
        }

        /// <summary>True for an entity added, deleted or modified since the last Save.</summary>
        public bool Changed(object entity)
        {
            if (entity == null)
                return false;
            var isCurrent = Entities(entity.GetType()).Contains(entity);
            if (!_snapshots.TryGetValue(entity, out var snapshot))
                return isCurrent;
            return !isCurrent || ((EntityBase)entity).Differs(snapshot);
        }

        public IEnumerable<T> GetRepository<T>() where T : class
        {
            return Entities(typeof(T)).Cast<T>().ToList();
        }

        public IActiveEntities<T> GetActiveEntities<T>() where T : class
        {
            if (!_activeEntities.TryGetValue(typeof(T), out var activeEntities))
            {
                activeEntities = new ActiveEntities<T>(this);
                _activeEntities[typeof(T)] = activeEntities;
            }

            return (IActiveEntities<T>)activeEntities;
        }

        public void Delete(object entity)
        {
            Entities(entity.GetType()).Remove(entity);
        }

        private List<object> Entities(Type type, Dictionary<Type, List<object>> source = null)
        {
            source = source ?? _entities;
            if (!source.TryGetValue(type, out var list))
            {
                list = new List<object>();
                source[type] = list;
            }

            return list;
        }

        /// <summary>Fills each category's subcategories from ParentKategorieID, as the database does on saving.</summary>
        private void FixRelations()
        {
            var kategorien = Entities(typeof(Kategorie)).Cast<Kategorie>().ToList();
            foreach (var kategorie in kategorien)
            {
                kategorie.ChildKategorieSet.Clear();
                kategorien.Where(k => k.ParentKategorieID == kategorie.KategorieID).ToList().ForEach(kategorie.ChildKategorieSet.Add);
            }
        }

        private interface IRaiseObjectSetChanged
        {
            void Raise(ObjectSetChangedTypes type);
        }

        private class ActiveEntities<T> : IActiveEntities<T>, IRaiseObjectSetChanged where T : class
        {
            private readonly Datenbank _datenbank;

            public ActiveEntities(Datenbank datenbank)
            {
                _datenbank = datenbank;
            }

            public event ObjectSetChangedEventHandler<T> ObjectSetChanged;

            public void Delete(T entity)
            {
                _datenbank.Delete(entity);
            }

            public void Raise(ObjectSetChangedTypes type)
            {
                ObjectSetChanged?.Invoke(this, new ObjectSetChangedEventArgs(type));
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _datenbank.GetRepository<T>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
