/*
 * Keeps a process-wide registry of dashboard vaults keyed by workspace name and raises the static
 * VaultAdded and VaultRemoved events, with a null sender, as entries come and go. Removal cancels
 * and closes a vault before it leaves the registry.
 */
using BelnoZo.Business;
using System.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Client.Vault.Dashboard;
using AccessControl.Client;
using BelnoZo.Data;
using DaldeNor;
using Logging;

namespace BelnoZo.Business
{
    public class VaultManager
    {
        #region Static Members
        private static readonly ConcurrentDictionary<string, IDashboardVault> _vaults = new ConcurrentDictionary<string, IDashboardVault>();
        public static event EventHandler<DashboardVaultEventArgs> VaultAdded;
        public static event EventHandler<DashboardVaultEventArgs> VaultRemoved;

        /// <summary>
        /// Returns false, without raising VaultAdded, when the name is already present. Otherwise
        /// it stores the vault, reads the stored entry back and raises the event with it.
        /// </summary>
        public static bool Add(IDashboardVault pVault)
        {
            if (!_vaults.ContainsKey(pVault.WorkspaceName))
            {
                _vaults.TryAdd(pVault.WorkspaceName, pVault);
				IDashboardVault vault = _vaults[pVault.WorkspaceName];
                VaultAdded?.Invoke(null, new DashboardVaultEventArgs(vault));
                return true;
            }
            else return false;
        }

        public static List<IDashboardVault> GetAll() => _vaults.Values.ToList();

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name instead of returning null.
        /// </summary>
        public static IDashboardVault GetVault(string pWorkspaceName)
        {
            if (_vaults.ContainsKey(pWorkspaceName)) return _vaults[pWorkspaceName];
            else throw new KeyNotFoundException("The vault [" + pWorkspaceName + "] was not found.");
        }

        public static bool RemoveVault(IDashboardVault pVault, bool stopIndexig)
        {
            return RemoveVault(pVault.WorkspaceName, stopIndexig);
        }

        /// <summary>
        /// Cancels the vault, closes it with the stopIndexig flag, removes it and raises
        /// VaultRemoved, in that order. An unknown name returns false and changes nothing.
        /// </summary>
        public static bool RemoveVault(string pWorkspaceName, bool stopIndexig)
        {
            if (_vaults.ContainsKey(pWorkspaceName))
            {
                IDashboardVault rem_vault = _vaults[pWorkspaceName];
                rem_vault.Cancel(new CancellationInfo(typeof(VaultManager).Name, "RemoveVault"));
                rem_vault.Close(stopIndexig);
                _vaults.TryRemove(pWorkspaceName, out IDashboardVault _);
                VaultRemoved?.Invoke(null, new DashboardVaultEventArgs(rem_vault));
                return true;
            }
            else return false;
        }
        #endregion
    }
}
