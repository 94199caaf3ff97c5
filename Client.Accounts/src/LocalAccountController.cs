/*
 * Builds LocalAccount records by joining each account in the local store with the roaming record
 * that has the same ID. Both public methods run the same steps and differ only in which local
 * accounts they start from: put the local entries in a map keyed by ID, fetch the roaming record
 * for each, attach those found, then project only the joined pairs. The password comes from the
 * local record and the other fields come from the roaming one. The class keeps no state, and each
 * call opens its own units of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Client;
using DB.Client.Data;
using DB.Client.Entity.Local;
using DB.Client.UoW;
using DB.Client.UoW.Local;

namespace Client.Accounts
{
    public class LocalAccountController : ILocalAccountController
    {
        public LocalAccountController()
        {

        }

        /// <summary>
        /// Returns every local account that has a roaming record; local accounts without one are
        /// kept in the map but skipped when projected.
        /// </summary>
        public List<LocalAccount> GetLocalAccounts()
        {
            // The map is keyed by the local account's string ID, which is also the key used to
            // match roaming records.
            var combinedAccounts = new Dictionary<string, LocalRoamingAccount>();
            var roamingAccounts = new List<DB.Client.Entity.Account>();
            using (var clientLocalUnitOfWork = new ClientLocalUnitOfWork())
            {
                var localAccounts = clientLocalUnitOfWork.Accounts.GetAllAccounts();
                AddLocalAccountsToCombinedAccounts(combinedAccounts, localAccounts);

                // The roaming unit of work is opened inside the local one, so both stay open until
                // ToList has built the result list.
                using (var clientRoamingUnitOfWork = new ClientRoamingUnitOfWork())
                {
                    foreach (var localAccount in localAccounts)
                    {
                        // Each lookup uses the local ID. When no roaming record exists, the result
                        // is null and that local entry stays unjoined.
                        var roamingAccount = clientRoamingUnitOfWork.Accounts.Get(localAccount.ID);
                        if (roamingAccount != null)
                        {
                            roamingAccounts.Add(roamingAccount);
                        }
                    }

                    AddRoamingAccountstoCombinedAccounts(combinedAccounts, roamingAccounts);
                    // For example, with local IDs A and B where only A has a roaming record, the
                    // map ends as A paired with roaming A and B paired with null, so one
                    // LocalAccount, for A, is returned.
                    return GetLocalAccountsWithEncryptedPassword(combinedAccounts);
                }
            }
        }

        public List<LocalAccount> GetRememberMeLocalAccounts()
        {
            var combinedAccounts = new Dictionary<string, LocalRoamingAccount>();
            var roamingAccounts = new List<DB.Client.Entity.Account>();
            using (var clientLocalUnitOfWork = new ClientLocalUnitOfWork())
            {
                // This runs the same join as GetLocalAccounts, but it starts from only the
                // accounts returned by GetAccountsWithRememberMe.
                var localAccounts = clientLocalUnitOfWork.Accounts.GetAccountsWithRememberMe();
                AddLocalAccountsToCombinedAccounts(combinedAccounts, localAccounts);

                using (var clientRoamingUnitOfWork = new ClientRoamingUnitOfWork())
                {
                    foreach (var localAccount in localAccounts)
                    {
                        var roamingAccount = clientRoamingUnitOfWork.Accounts.Get(localAccount.ID);
                        if (roamingAccount != null)
                        {
                            roamingAccounts.Add(roamingAccount);
                        }
                    }

                    AddRoamingAccountstoCombinedAccounts(combinedAccounts, roamingAccounts);
                    return GetLocalAccountsWithEncryptedPassword(combinedAccounts);
                }
            }
        }

        /// <summary>
        /// Entries without a RoamingAccount are skipped here. The local ID must
        /// be a parseable GUID string or Guid.Parse throws FormatException.
        /// </summary>
        private List<LocalAccount> GetLocalAccountsWithEncryptedPassword(Dictionary<string, LocalRoamingAccount> combinedAccounts)
        {
            return combinedAccounts.Where(accountKv => accountKv.Value.RoamingAccount != null).Select(accountKv =>
            {
                var account = accountKv.Value;
                // The ID and the encrypted password come from the local entry; the email, server
                // user name, key and certificate come from the roaming entry.
                return new LocalAccount(
                    Guid.Parse(account.LocalAccount.ID),
                    account.RoamingAccount.Email,
                    account.LocalAccount.PwdEnc,
                    account.RoamingAccount.ServerUserName,
                    account.RoamingAccount.CryptKey,
                    account.RoamingAccount.ClientCertificate);
            }).ToList();
        }

        private void AddRoamingAccountstoCombinedAccounts(
            Dictionary<string, LocalRoamingAccount> combinedAccounts,
            List<DB.Client.Entity.Account> roamingAccounts)
        {
            foreach (var roamingAccount in roamingAccounts)
            {
                // Only IDs already in the map are updated. The entry is replaced with a new pair
                // that keeps the existing local record.
                if (combinedAccounts.ContainsKey(roamingAccount.ID))
                {
                    combinedAccounts[roamingAccount.ID] = new LocalRoamingAccount
                    {
                        LocalAccount = combinedAccounts[roamingAccount.ID].LocalAccount,
                        RoamingAccount = roamingAccount
                    };
                }
            }
        }

        private void AddLocalAccountsToCombinedAccounts(
            Dictionary<string, LocalRoamingAccount> combinedAccounts,
            List<Account> localAcctounts)
        {
            foreach (Account account in localAcctounts)
            {
                // Dictionary.Add throws ArgumentException if two local accounts share an ID, and
                // that ends the whole call.
                combinedAccounts.Add(account.ID, new LocalRoamingAccount { LocalAccount = account, RoamingAccount = null });
            }
        }
    }
}
