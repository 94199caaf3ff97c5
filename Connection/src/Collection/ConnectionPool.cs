/*
 * Thread-safe map from a caller key to an ISyncClient, used separately by both connection
 * managers. Every member locks the dictionary itself, so each call is atomic, but a check followed
 * by a get or remove is two separate locked steps.
 */
using Logging;
using Messaging.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Connection.Collection
{
    internal class ConnectionPool
    {
        private readonly static ILog log = LogManager.GetClassLogger(typeof(ConnectionPool));

        /// <summary>
        /// A key maps to one client; the same client may appear under several keys.
        /// </summary>
        private readonly Dictionary<string, ISyncClient> existingSyncClients = new Dictionary<string, ISyncClient>();

        internal bool ConnectionExists(string key)
        {
            lock (existingSyncClients)
            {
                return existingSyncClients.ContainsKey(key);
            }
        }

        internal bool ConnectionExistsByID(Guid id)
        {
            lock (existingSyncClients)
            {
                // Linear scan over the values, so cost grows with pool size.
                return existingSyncClients.Any(kv => kv.Value.ID == id);
            }
        }

        internal ISyncClient GetConnection(string key)
        {
            lock (existingSyncClients)
            {
                if (existingSyncClients.TryGetValue(key, out ISyncClient syncClient))
                {
                    return syncClient;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Overwrites an existing entry, so the last caller wins; the replaced client is only
        /// dropped from the map, not closed.
        /// </summary>
        internal void SetConnection(string key, ISyncClient syncClient)
        {
            lock (existingSyncClients)
            {
                if (!existingSyncClients.ContainsKey(key))
                {
                    existingSyncClients.Add(key, syncClient);
                }
                else
                {
                    log.Debug("Adding a new connection to the connectionpool that already has the same key => Update connection pool value");
                    existingSyncClients[key] = syncClient;
                }
            }
        }

        /// <summary>
        /// Returns the removed client, or null when the key was absent.
        /// </summary>
        internal ISyncClient RemoveConnection(string key)
        {
            lock (existingSyncClients)
            {
                if (existingSyncClients.ContainsKey(key))
                {
                    if (existingSyncClients.TryGetValue(key, out ISyncClient syncClient))
                    {
                        existingSyncClients.Remove(key);
                        return syncClient;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With no match FirstOrDefault yields a default pair whose key is null, and that key is
        /// not passed on to TryGetValue.
        /// </summary>
        internal ISyncClient RemoveConnectionByID(Guid id)
        {
            lock (existingSyncClients)
            {
                // Linear scan; with several keys holding the same client ID, only the first one
                // found is removed.
                KeyValuePair<string, ISyncClient> key = existingSyncClients.FirstOrDefault((pair) => pair.Value.ID == id);
                if (key.Key != null && existingSyncClients.TryGetValue(key.Key, out ISyncClient syncClient))
                {
                    existingSyncClients.Remove(key.Key);
                    return syncClient;
                }
            }
            return null;
        }

        internal List<string> GetKeys()
        {
            lock (existingSyncClients)
            {
                // Returns a copied list, so callers can iterate while the pool changes.
                return existingSyncClients.Keys.ToList();
            }
        }
    }
}
