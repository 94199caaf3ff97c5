/*
 * Extends the runtime memory cache with a sorted list of the keys it currently holds, exposed as
 * Keys. Each add and set overload records the key after the base call. When a policy is given, it
 * also chains CacheRemovedCallback onto that policy, so expiry, eviction or removal by the cache
 * drops the key again. Remove drops the key directly. Every access to the list happens under a
 * lock on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Caching;

namespace Sync.Utilities
{
	public class BRABERIAMemoryCache : MemoryCache
	{
		private SortedList<string, string> _KeyCollection = new SortedList<string, string>();

		public BRABERIAMemoryCache(string name, NameValueCollection config = null) : base(name, config) { }

		/// <summary>
		/// Returns a copy taken under the lock, in sorted key order, so callers can enumerate it
		/// while the cache keeps changing.
		/// </summary>
		public IEnumerable<string> Keys { get { lock(_KeyCollection) return _KeyCollection.Select(k => k.Key).ToList(); } }

		public override bool Add(CacheItem item, CacheItemPolicy policy)
		{
			// Combined with any callback already on the policy rather than replacing it. With a
			// null policy nothing is attached, so the key leaves the list only through Remove.
			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			bool added = base.Add(item, policy);

			// The key is recorded only when the base add stored a new entry; the ContainsKey guard
			// is needed because SortedList.Add throws on a duplicate key.
			if(added)
				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(item.Key))
						_KeyCollection.Add(item.Key, item.Key);

			return added;
		}

		public override object AddOrGetExisting(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
		{
			CacheItemPolicy policy = new CacheItemPolicy()
			{
				AbsoluteExpiration = absoluteExpiration
			};

			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			CacheItem item = new CacheItem(key, value, regionName);
			CacheItem existing = base.AddOrGetExisting(item, policy);

			// In this overload the key is recorded only when the base call returns a non-null
			// item.
			if(existing != null)
				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(key))
						_KeyCollection.Add(key, key);

			return existing?.Value;
		}
		public override CacheItem AddOrGetExisting(CacheItem item, CacheItemPolicy policy)
		{
			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			CacheItem existing = base.AddOrGetExisting(item, policy);

			if(existing != null)
				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(item.Key))
						_KeyCollection.Add(item.Key, item.Key);

			return existing;
		}

		public override object AddOrGetExisting(string key, object value, CacheItemPolicy policy, string regionName = null)
		{
			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			object existing = base.AddOrGetExisting(key, value, policy, regionName);

			// This overload records the key whatever the base call returns; the base returns null
			// when the value was newly added and the stored value when the key already existed.
			lock(_KeyCollection)
				if(!_KeyCollection.ContainsKey(key))
					_KeyCollection.Add(key, key);

			return existing;
		}

		public override bool Contains(string key, string regionName = null)
		{
			return base.Contains(key, regionName);
		}

		public override object Remove(string key, string regionName = null)
		{
			object removingObject = base.Remove(key, regionName);

			// The key is dropped only when the cache actually held a value for it.
			if(removingObject != null)
				lock(_KeyCollection)
					if(_KeyCollection.ContainsKey(key))
						_KeyCollection.Remove(key);

			return removingObject;
		}

		public override void Set(CacheItem item, CacheItemPolicy policy)
		{
			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(CacheRemovedCallback);

			// Any exception from the base call is swallowed, so the caller gets no error and the
			// key is not recorded.
			try
			{
				base.Set(item, policy);

				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(item.Key))
						_KeyCollection.Add(item.Key, item.Key);
			}
			catch { }
		}

		public override void Set(string key, object value, CacheItemPolicy policy, string regionName = null)
		{
			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			try
			{
				base.Set(key, value, policy, regionName);

				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(key))
						_KeyCollection.Add(key, key);
			}
			catch { }
		}

		public override void Set(string key, object value, DateTimeOffset absoluteExpiration, string regionName = null)
		{
			CacheItemPolicy policy = new CacheItemPolicy()
			{
				AbsoluteExpiration = absoluteExpiration
			};

			if(policy != null)
				policy.RemovedCallback += new CacheEntryRemovedCallback(a => CacheRemovedCallback(a));

			try
			{
				base.Set(key, value, policy, regionName);

				lock(_KeyCollection)
					if(!_KeyCollection.ContainsKey(key))
						_KeyCollection.Add(key, key);
			}
			catch { }
		}

		public void CacheRemovedCallback(CacheEntryRemovedArguments arguments)
		{
			// Runs for every entry added here with a policy, whatever the removal reason.
			string key = arguments.CacheItem.Key;

			lock(_KeyCollection)
				if(_KeyCollection.ContainsKey(key))
					_KeyCollection.Remove(key);
		}
	}
}
