/*
 * Event data for AccountsChanged, carrying the accounts that were updated and those that were
 * deleted.
 */
using System;
using System.Collections.Generic;

namespace Client.Accounts.Events
{
    public class AccountsChangedEventArgs : EventArgs
    {
        public List<IClientAccount> Updated { get; private set; }
        public List<IClientAccount> Deleted { get; private set; }

        /// <summary>
        /// Both lists are stored as passed, not copied, and null is not rejected.
        /// </summary>
        public AccountsChangedEventArgs(List<IClientAccount> updated, List<IClientAccount> deleted)
        {
            Updated = updated;
            Deleted = deleted;
        }
    }
}
