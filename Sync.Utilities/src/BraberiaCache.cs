using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sync.Utilities
{
    /// <summary>
    /// Written from its callers (027 CachedArchive, 048 CachedClientReplicaEvents, 088 CachedIndexInfo and
    /// MemoryIndexInfo): an in-memory store of values under a default key, with named alternate keystores that map
    /// one derived key to many values. With ReturnCopies, values go in and come out as shallow copies; with
    /// SaveChangedExplicit, writes wait for SaveChanges.
    /// </summary>
    public class BraberiaCache<TKey, TValue> : IDisposable where TValue : class
    {
        private static readonly MethodInfo cloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly BraberiaCacheDesc desc;
        private readonly Dictionary<TKey, TValue> objects = new Dictionary<TKey, TValue>();
        private readonly Dictionary<string, Func<TKey, TValue, object>> altKeyFunctions = new Dictionary<string, Func<TKey, TValue, object>>();
        private readonly List<Action> pendingChanges = new List<Action>();
        private readonly object sync = new object();
        private Func<TValue, TKey> defaultKeyFunction;

        public BraberiaCache(BraberiaCacheDesc desc)
        {
            this.desc = desc;
        }

        public int Count { get { lock (sync) return objects.Count; } }

        public IEnumerable<TKey> Keys { get { lock (sync) return objects.Keys.ToList(); } }

        public IEnumerable<TValue> Objects => GetAll();

        public void SetDefaultKeyFunction(Func<TValue, TKey> keyFunction)
        {
            defaultKeyFunction = keyFunction;
        }

        public void AddAltKeystore<TAltKey>(string name, Func<TKey, TValue, TAltKey> altKeyFunction)
        {
            altKeyFunctions[name] = (k, v) => altKeyFunction(k, v);
        }

        public void Set(TValue value) => Write(() => objects[defaultKeyFunction(value)] = Copy(value));

        public void SetRange(IEnumerable<TValue> values)
        {
            foreach (var value in values.ToList())
            {
                Set(value);
            }
        }

        /// <summary>Replaces a value stored under the same key; a value not in the cache is not added.</summary>
        public void Update(TValue value) => Write(() =>
        {
            var key = defaultKeyFunction(value);
            if (objects.ContainsKey(key))
            {
                objects[key] = Copy(value);
            }
        });

        public void UpdateRange(IEnumerable<TValue> values)
        {
            foreach (var value in values.ToList())
            {
                Update(value);
            }
        }

        /// <summary>Gives the removed value (null when the key is absent), copied unless returnCopy is false.</summary>
        public bool Remove(TKey key, out TValue value, bool returnCopy = true)
        {
            lock (sync)
            {
                objects.TryGetValue(key, out value);
            }
            Write(() => objects.Remove(key));
            value = returnCopy ? Copy(value) : value;
            return value != null;
        }

        /// <summary>Removes the values under the given keys and returns those that were present.</summary>
        public IEnumerable<TValue> RemoveRange(IEnumerable<TKey> keys)
        {
            var removed = new List<TValue>();
            foreach (var key in keys.ToList())
            {
                if (Remove(key, out TValue value))
                {
                    removed.Add(value);
                }
            }
            return removed;
        }

        public IEnumerable<TValue> RemoveRange(IEnumerable<TValue> values) => RemoveRange(values.Select(v => defaultKeyFunction(v)));

        public List<TValue> RemoveAllForAltKey<TAltKey>(TAltKey altKey, string keystoreName) =>
            RemoveAllForAltKeys(new[] { altKey }, keystoreName);

        public List<TValue> RemoveAllForAltKeys<TAltKey>(IEnumerable<TAltKey> altKeys, string keystoreName)
        {
            var keys = new HashSet<object>(altKeys.Cast<object>());
            var altKeyFunction = altKeyFunctions[keystoreName];
            List<TKey> matching;
            lock (sync)
            {
                matching = objects.Where(kv => keys.Contains(altKeyFunction(kv.Key, kv.Value)))
                    .Select(kv => kv.Key).ToList();
            }
            return RemoveRange(matching).ToList();
        }

        public bool TryGet(TKey key, out TValue value)
        {
            lock (sync)
            {
                objects.TryGetValue(key, out value);
            }
            value = Copy(value);
            return value != null;
        }

        /// <summary>Finds the first value whose alternate key in the keystore equals altKey.</summary>
        public bool TryGet<TAltKey>(TAltKey altKey, string keystoreName, out TValue value)
        {
            value = GetAllFromKey(altKey, keystoreName).FirstOrDefault();
            return value != null;
        }

        public IEnumerable<TValue> GetAllFromKey<TAltKey>(TAltKey altKey, string keystoreName)
        {
            var altKeyFunction = altKeyFunctions[keystoreName];
            lock (sync)
            {
                return objects.Where(kv => Equals(altKeyFunction(kv.Key, kv.Value), altKey))
                    .Select(kv => Copy(kv.Value)).ToList();
            }
        }

        public IEnumerable<TValue> GetAll()
        {
            lock (sync)
            {
                return objects.Values.Select(v => Copy(v)).ToList();
            }
        }

        /// <summary>The values indexed in the keystore (every value has a key in each keystore) that match the filter.</summary>
        public IEnumerable<TValue> GetAll(Func<TValue, bool> filter, string keystoreName) => GetAll().Where(filter).ToList();

        public void Clear() => Write(() => objects.Clear());

        /// <summary>Applies the writes held back when SaveChangedExplicit is set.</summary>
        public void SaveChanges()
        {
            lock (sync)
            {
                pendingChanges.ForEach(change => change());
                pendingChanges.Clear();
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                objects.Clear();
                pendingChanges.Clear();
            }
        }

        private void Write(Action change)
        {
            lock (sync)
            {
                if (desc.SaveChangedExplicit)
                {
                    pendingChanges.Add(change);
                }
                else
                {
                    change();
                }
            }
        }

        private TValue Copy(TValue value) =>
            value != null && desc.ReturnCopies ? (TValue)cloneMethod.Invoke(value, null) : value;
    }
}
