/*
 * Per-client record of signed-in accounts, keyed by account name with a token as value. Add and
 * the two removals change the map, GetAccounts hands out a copy of the names, and removing a known
 * account by name tells listeners which client lost it.
 */
using System.Collections.Generic;

namespace Messaging.Client
{
    /// <summary>
    /// Receives the owning client, not the account that was removed.
    /// </summary>
    public delegate void AuthContextRemoved(ISyncClient pClient);

    /// <summary>
    /// Account-to-token map for one client. Writers and GetAccounts lock the map; ContainsAccount
    /// reads it without the lock.
    /// </summary>
    public class AuthContext
    {
        private readonly ISyncClient _objClient;
        /// <summary>
        /// Raised only by RemoveAccount, while the map's lock is still held.
        /// </summary>
        public event AuthContextRemoved authContextRemoved;
        private readonly Dictionary<string, string> _dicAuthInfo = new Dictionary<string, string>();

        public AuthContext(ISyncClient pClient)
        {
            _objClient = pClient;
        }

        public void Add(string pAccountName, string pToken)
        {
            lock (_dicAuthInfo)
            {
                // Indexer assignment, so adding an account that is already present replaces its
                // token instead of throwing.
                _dicAuthInfo[pAccountName] = pToken;
            }
        }

        public void RemoveAccount(string pAccountName)
        {
            lock (_dicAuthInfo)
            {
                if (_dicAuthInfo.ContainsKey(pAccountName))
                {
                    _dicAuthInfo.Remove(pAccountName);
                    authContextRemoved?.Invoke(_objClient);
                }
            }
        }

        /// <summary>
        /// Scans for the first account holding this token and removes only that one; unlike
        /// RemoveAccount it raises no event.
        /// </summary>
        public void RemoveToken(string pToken)
        {
            lock (_dicAuthInfo)
            {
                var accountName = string.Empty;
                foreach (KeyValuePair<string, string> keyValuePair in _dicAuthInfo)
                {
                    if (keyValuePair.Value == pToken)
                    {
                        accountName = keyValuePair.Key;
                        break;
                    }
                }
                _dicAuthInfo.Remove(accountName);
            }
        }

        /// <summary>
        /// Builds a new list under the lock, so callers can iterate the result without holding it.
        /// </summary>
        public List<string> GetAccounts()
        {
            var accounts = new List<string>();
            lock (_dicAuthInfo)
            {
                if (_dicAuthInfo.Count > 0)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in _dicAuthInfo)
                    {
                        accounts.Add(keyValuePair.Key);
                    }
                }
            }
            return accounts;
        }

        /// <summary>The accounts signed in over this client, for log lines.</summary>
        public string User => string.Join(", ", GetAccounts());

        public bool ContainsAccount(string pAccountName)
        {
            return _dicAuthInfo.ContainsKey(pAccountName);
        }
    }
}
