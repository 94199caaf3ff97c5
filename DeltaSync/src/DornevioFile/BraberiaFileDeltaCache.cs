using System.Collections.Generic;
using System.Linq;

namespace DeltaSync.DornevioFile
{
    /// <summary>
    /// Keeps a record of all BraberiaFileDelta instances in the process.
    /// </summary>
    public class BraberiaFileDeltaCache
    {
        /// <summary>
        /// The singleton instance of BraberiaFileDeltaCache.
        /// </summary>
        public static BraberiaFileDeltaCache Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new BraberiaFileDeltaCache();
                        }
                    }
                }

                return _Instance;
            }
        }
        private static BraberiaFileDeltaCache _Instance = new BraberiaFileDeltaCache();

        /// <summary>
        /// Used to lock the singleton instance initialization process.
        /// </summary>
        private static readonly object _SyncRoot = new object();

        /// <summary>
        /// Internal list of saved deltas.
        /// </summary>
        private readonly Dictionary<string, BraberiaFileDelta> _Deltas = new Dictionary<string, BraberiaFileDelta>();

        private BraberiaFileDeltaCache()
        {
            // nothing to do
        }

        /// <summary>
        /// Adds a delta to the internal list. If the key already exists, it gets overridden.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        /// <param name="delta">The BraberiaFileDelta instance.</param>
        public void AddToCache(string path, BraberiaFileDelta delta)
        {
            // The dictionary is locked for every access, so the singleton can be shared between
            // threads. The same key path always maps to one entry, with no case or separator
            // normalization.
            lock (this._Deltas)
            {
                // Keys.Contains is the LINQ extension here and scans the keys one by one, unlike
                // ContainsKey.
                if (this._Deltas.Keys.Contains(path) == false)
                {
                    this._Deltas.Add(path, delta);
                    return;
                }

                this._Deltas[path] = delta;
            }
        }

        /// <summary>
        /// Removes the delta from cache.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        public void RemoveFromCache(string path)
        {
            lock (this._Deltas)
            {
                if (this._Deltas.Keys.Contains(path))
                {
                    this._Deltas.Remove(path);
                }
            }
        }

        /// <summary>
        /// Gets a delta, if it exists in the internal dictionary.
        /// </summary>
        /// <param name="path">The file path (key).</param>
        /// <returns>The delta instance, if it exists in the cache, or null.</returns>
        public BraberiaFileDelta GetDelta(string path)
        {
            lock (this._Deltas)
            {
                if (this._Deltas.Keys.Contains(path))
                {
                    return this._Deltas[path];
                }
                else
                {
                    return null;
                }
            }
        }

        public bool Contains(string path)
        {
            lock (this._Deltas)
            {
                return this._Deltas.Keys.Contains(path);
            }
        }
    }
}
