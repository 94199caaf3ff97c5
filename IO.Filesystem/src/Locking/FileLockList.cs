/*
 * Keeps a single process-wide table of path locks, keyed by a pair of a key string and a relative
 * path, so the same relative path can hold separate locks under different keys. The table is a
 * concurrent dictionary, so its lookups, adds and removes need no outer lock.
 */
using System;
using System.Collections.Concurrent;

namespace IO.Filesystem.Locking
{
    public class FileLockList
    {
        private static readonly object _syncRoot = new object();
        private static FileLockList _instance = null;
        public static FileLockList Instance
        {
            get
            {
                // Double-checked locking: the second null test inside the lock stops two threads
                // that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new FileLockList();
                    }
                }

                return _instance;
            }
        }

        private readonly ConcurrentDictionary<Tuple<string, string>, ILockedPath> lockedPaths =
            new ConcurrentDictionary<Tuple<string, string>, ILockedPath>();

        private FileLockList()
        {
        }

        public bool TryGetLock(string key, string relativePath, out ILockedPath lockPath)
        {
            // A fresh Tuple finds the stored entry because Tuple compares its items by value.
            return lockedPaths.TryGetValue(new Tuple<string, string>(key, relativePath), out lockPath);
        }

        public bool TryAddLock(string key, string relativePath, ILockedPath lockPath)
        {
            // Returns false and leaves the existing entry in place when the pair is already
            // present, so a second lock on the same key and path fails.
            return lockedPaths.TryAdd(new Tuple<string, string>(key, relativePath), lockPath);
        }

        public bool TryRemoveLock(string key, string relativePath, out ILockedPath lockPath)
        {
            return lockedPaths.TryRemove(new Tuple<string, string>(key, relativePath), out lockPath);
        }
    }
}
