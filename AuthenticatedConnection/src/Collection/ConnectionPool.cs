using Connection;
using Logging;
using Messaging.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AuthenticatedConnection.Collection
{
    /// <summary>
    /// Thread-safe key to client map; every member locks the dictionary itself.
    /// </summary>
    internal class ConnectionPool
    {
        private readonly Dictionary<string, ISyncClient> existingSyncClients = new Dictionary<string, ISyncClient>();

        private static readonly ILog log = LogManager.GetClassLogger(typeof(ConnectionPool));

        /// <summary>
        /// Nonblocking - Checks if a connection excits for a given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal bool ConnectionExists(string key)
        {
            lock (this.existingSyncClients)
            {
                return this.existingSyncClients.ContainsKey(key);
            }
        }

        /// <summary>
        /// Nonblocking - Checks if a connection excits for a given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal bool ConnectionExistsByID(Guid id)
        {
            lock (this.existingSyncClients)
            {
                // Linear scan; IDs are not indexed.
                return this.existingSyncClients.Any(kv => { return kv.Value.ID == id; });
            }
        }

        /// <summary>
        /// Nonblocking - Returns the connectino given a key null if none excits
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal ISyncClient GetConnection(string key)
        {
            lock (this.existingSyncClients)
            {
                if (this.existingSyncClients.TryGetValue(key, out var connection))
                {
                    return connection;
                }
                return null;
            }
        }

        /// <summary>
        /// Nonblocking - Sets a connection for a given key if not already exists
        /// </summary>
        /// <param name="key"></param>
        /// <param name="syncClient"></param>
        internal void SetConnection(string key, ISyncClient syncClient)
        {
            // Adding an existing key replaces the stored client and logs it, without closing the
            // old one.
            lock (this.existingSyncClients)
            {
                if (!this.existingSyncClients.ContainsKey(key))
                {
                    this.existingSyncClients.Add(key, syncClient);
                    return;
                }

                log.Debug("Adding a new connection to the connectionpool that already has the same key => Update connection pool value");
                this.existingSyncClients[key] = syncClient;
            }
        }

        /// <summary>
        /// Nonblocking - Removes a connection for a given key if it exists.
        /// </summary>
        /// <param name="key"></param>
        internal ISyncClient RemoveConnection(string key)
        {
            lock (this.existingSyncClients)
            {
                // Returns the removed client, or null if the key was absent.
                if (this.existingSyncClients.ContainsKey(key))
                {
                    if (this.existingSyncClients.TryGetValue(key, out var client))
                    {
                        this.existingSyncClients.Remove(key);
                        return client;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Nonblocking - Removes a connection for a given id if it exists.
        /// </summary>
        /// <param name="id"></param>
        internal ISyncClient RemoveConnectionByID(Guid id)
        {
            lock (this.existingSyncClients)
            {
                // With no match FirstOrDefault yields a default pair with a null key, and
                // that key is not passed on to TryGetValue.
                var kvPair = this.existingSyncClients.FirstOrDefault((KeyValuePair<string, ISyncClient> pair) => { return pair.Value.ID == id; });
                if (kvPair.Key != null && this.existingSyncClients.TryGetValue(kvPair.Key, out var cl))
                {
                    this.existingSyncClients.Remove(kvPair.Key);
                    return cl;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a copy, so callers can iterate while the pool changes.
        /// </summary>
        internal List<string> GetKeys()
        {
            lock (this.existingSyncClients)
            {
                return this.existingSyncClients.Keys.ToList<string>();
            }
        }
    }
}
