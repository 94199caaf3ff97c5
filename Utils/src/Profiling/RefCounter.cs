using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils.Profiling
{
    /// <summary>
    /// Class containing a reference counter.
    /// </summary>
    public class RefCounter : IDisposable
    {
        // Flag to detect redundant calls
        private bool disposed = false;

        /// <summary>
        /// Constructor of the instance of the RefCounter while registering the constructor call.
        /// </summary>
        public RefCounter()
        {
            // The runtime type is recorded, so a derived class is counted under its own name.
            Type refType = this.GetType();
            string refStack = Environment.StackTrace.ToString();
            // The full stack trace is captured on every construction, which costs time in code
            // that creates many objects.
            RefCounters.Instance.Add(refType, refStack);
        }

        /// <summary>
        /// Destructor for the instance of the RefCounter while registering the destructor call.
        /// </summary>
        ~RefCounter()
        {
            // The finalizer runs on the finalizer thread, so removals may be recorded long after
            // the object became unreachable.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the instance and registers the call stack.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance and registers the call stack.
        /// </summary>
        /// <param name="disposing">False if the destructor was called.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag stops one instance from being subtracted twice when Dispose is called more
            // than once or the finalizer follows.
            if (disposed)
                return;

            Type refType = this.GetType();
            string refStack = Environment.StackTrace.ToString();
            RefCounters.Instance.Remove(refType, refStack);
            disposed = true;
        }
    }

    /// <summary>
    /// Keeps track off all the registered instances.
    /// </summary>
    public class RefCounters
    {
        /// <summary>
        /// Contains all RefCounters
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<string, RefTypeInfo> counters = new System.Collections.Concurrent.ConcurrentDictionary<string, RefTypeInfo>();

        private static readonly object syncRoot = new Object(); // Thread safe singleton
        private static RefCounters instance = null; // RefCounters are unique

        private RefCounters()
        {
        }

        /// <summary>
        /// The one and only instance.
        /// </summary>
        public static RefCounters Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot) // Thread safe singleton
                    {
                        if (instance == null)
                        {
                            instance = new RefCounters();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Register creation of an instance 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="trace"></param>
        public void Add(Type type, string trace)
        {
            // Counters are keyed by the type's string name. On the first Add, the new RefTypeInfo
            // constructor does the counting itself.
            counters.AddOrUpdate(type.ToString(), new RefTypeInfo(type, trace), (t, ti) => { ti.Increase(trace); return ti; });
        }

        /// <summary>
        /// Register disposal on an instance.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="trace"></param>
        public void Remove(Type type, string trace)
        {
            // A Remove for a type that was never added creates an entry. That entry's constructor
            // counts it as an increase, not a decrease.
            counters.AddOrUpdate(type.ToString(), new RefTypeInfo(type, trace), (t, ti) => { ti.Decrease(trace); return ti; });
        }

        /// <summary>
        /// Gives back all refcounters of the current instance.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RefTypeInfo.RefDetails> GetRefCounts()
        {
            foreach (RefTypeInfo info in counters.Select(v => v.Value))
            {
                RefTypeInfo.RefDetails details = info.GetInfo();

                if (details.Count > 0)
                    yield return details;
            }
        }

        /// <summary>
        /// Gives back all refcounters of the given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IEnumerable<RefTypeInfo.RefDetails> GetRefCounts(Type type)
        {
            // Types are matched by hash code, not by equality.
            foreach (RefTypeInfo info in counters.Where(v => v.Value.RefType.GetHashCode() == type.GetHashCode()).Select(v => v.Value))
            {
                RefTypeInfo.RefDetails details = info.GetInfo();

                if (details.Count > 0)
                    yield return details;
            }
        }

        /// <summary>
        /// Gives back all refcounters of the given types.
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        public IEnumerable<RefTypeInfo.RefDetails> GetRefCounts(List<Type> types)
        {
            // An empty list means all types; a null list throws.
            if (types.Count == 0)
            {
                foreach (RefTypeInfo.RefDetails details in GetRefCounts())
                {
                    yield return details;
                }
            }
            else
            foreach (RefTypeInfo info in counters.Where(v => types.Any(t => t.GetHashCode() == v.Value.RefType.GetHashCode())).Select(v => v.Value))
            {
                RefTypeInfo.RefDetails details = info.GetInfo();

                if (details.Count > 0)
                    yield return details;
            }
        }
    }
}
