using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utilities
{
    /// <summary>Written from its callers (065 factories and interfaces, 066, 068).</summary>
    public interface ICachedFactory<T> : IFactory<T> where T : Business
    {
    }

    /// <summary>Written from its caller (068 UpdateTask): drops every factory cache, e.g. after a database upgrade.</summary>
    public static class CachedFactory
    {
        // The factories, not delegates to their generic methods: Mono 6.8 can crash (SIGSEGV) making such a delegate.
        private static readonly List<ICacheClearable> _lstFactories = new List<ICacheClearable>();

        internal static void Register(ICacheClearable pFactory)
        {
            lock (_lstFactories)
                _lstFactories.Add(pFactory);
        }

        public static void clearCache()
        {
            lock (_lstFactories)
                foreach (ICacheClearable factory in _lstFactories)
                    factory.ClearCache();
        }
    }

    internal interface ICacheClearable
    {
        void ClearCache();
    }

    /// <summary>
    /// Written from its callers (every 065 factory derives from it): keeps the objects of one kind in memory
    /// and stores them through the Table named after the kind ("Workspace" is kept by WorkspaceTable, found in
    /// BelnoZo.Data or any loaded assembly). A kind without a table is kept in memory only.
    /// </summary>
    public abstract class CachedFactory<T> : Factory<T>, ICachedFactory<T>, ICacheClearable where T : Business
    {
        private readonly object _lock = new object();
        private List<T> _lstCache;
        private Table _objTable;
        private bool _bTableLooked;

        protected CachedFactory()
        {
            CachedFactory.Register(this);
        }

        void ICacheClearable.ClearCache()
        {
            lock (_lock)
                _lstCache = null;
        }

        public event ObjectsUpdatedEventHandler ObjectsUpdated;
        public event ObjectsDeletedEventHandler ObjectsDeleted;
        public event AllObjectsDeletedEventHandler AllObjectsDeleted;

        /// <summary>The cached objects, read from the table on first use.</summary>
        protected List<T> CachedObjects
        {
            get
            {
                lock (_lock)
                {
                    if (_lstCache == null)
                    {
                        var lstRows = new List<T>();
                        if (Store != null)
                            foreach (Dictionary<string, string> row in Store.getAll())
                                lstRows.Add(construct(row));
                        _lstCache = lstRows;
                    }
                    return _lstCache;
                }
            }
        }

        private Table Store
        {
            get
            {
                if (!_bTableLooked)
                {
                    _objTable = findTable();
                    _bTableLooked = true;
                }
                return _objTable;
            }
        }

        private static Table findTable()
        {
            string name = typeof(T).Name + "Table";
            Type type = Type.GetType("BelnoZo.Data." + name + ", BelnoZo.Data", false)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(loadableTypes)
                    .FirstOrDefault(t => t.Name == name && typeof(Table).IsAssignableFrom(t));
            if (type == null)
                return null;
            MethodInfo getInstance = type.GetMethod("getInstance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
            return (Table)(getInstance != null ? getInstance.Invoke(null, null) : Activator.CreateInstance(type, true));
        }

        private static IEnumerable<Type> loadableTypes(Assembly pAssembly)
        {
            try { return pAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        private static T construct(Dictionary<string, string> pData)
        {
            return (T)Activator.CreateInstance(typeof(T), pData);
        }

        /// <summary>A new, unsaved object with a new ID and every stored column empty. It is cached at once (068
        /// AccountTask finds the local replica WorkspaceFactory.createFromApiXml created before storing it); Update
        /// stores it.</summary>
        public virtual T Create()
        {
            Guid id = Guid.NewGuid();
            Dictionary<string, string> data = Store != null ? Store.getByID(id) : new Dictionary<string, string>();
            data["ID"] = id.ToString();
            // Stamped as Table stamps a new local half (LocalCreationDstamp); dropped where the table has no such column.
            data["CreationDstamp"] = UnixTimeStamp.DateTimeToUnixTime(DateTime.Now).ToString();
            T obj = construct(data);
            lock (_lock)
                CachedObjects.Add(obj);
            return obj;
        }

        public virtual T GetObject(Guid id)
        {
            lock (_lock)
                return CachedObjects.FirstOrDefault(o => o.ID == id);
        }

        public virtual List<T> GetAll()
        {
            lock (_lock)
                return new List<T>(CachedObjects);
        }

        /// <summary>Stores the objects, caches new ones and raises ObjectsUpdated.</summary>
        public virtual void Update(List<T> arrObjects)
        {
            lock (_lock)
            {
                foreach (T obj in arrObjects)
                {
                    Store?.update(obj.Data);
                    if (!CachedObjects.Contains(obj))
                        CachedObjects.Add(obj);
                }
            }
            onObjectsUpdated(arrObjects);
        }

        public virtual void Update(T obj)
        {
            Update(new List<T> { obj });
        }

        public virtual void Delete(T obj)
        {
            lock (_lock)
            {
                Store?.delete(obj.ID);
                CachedObjects.Remove(obj);
            }
            onObjectsDeleted(new List<T> { obj });
        }

        public virtual void DeleteAll()
        {
            lock (_lock)
            {
                Store?.deleteAll();
                CachedObjects.Clear();
            }
            AllObjectsDeleted?.Invoke();
        }

        public void onObjectUpdated(T obj)
        {
            onObjectsUpdated(new List<T> { obj });
        }

        protected void onObjectsUpdated(List<T> arrObjects)
        {
            ObjectsUpdated?.Invoke(arrObjects);
        }

        protected void onObjectsDeleted(List<T> arrObjects)
        {
            ObjectsDeleted?.Invoke(arrObjects);
        }
    }
}
