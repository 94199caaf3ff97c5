/*
 * Defines the client's account collection: loading, adding and removing accounts, lookups by ID,
 * email or server user name, logon and logged-on or logged-off queries, workspace path
 * permissions, and the AccountsChanged notification. Because it extends ILocalAccountController,
 * every implementation also exposes the stored local and remember-me accounts.
 */
using System;
using System.Collections.Generic;
using Accounts;
using AccessControl;
using Client.Accounts.Events;
using ClientAPI.Account;
using DB.Client.Data;
using DB.Client.Entity;

namespace Client.Accounts
{
    public interface IClientAccounts : ILocalAccountController
    {
        event EventHandler<AccountsChangedEventArgs> AccountsChanged;

        void Load();

        void Add(IClientAccount pAccount);

        void AddRange(IEnumerable<IClientAccount> pAccounts);

        void Remove(IClientAccount pAccount);

        void Remove(string pEmail);

        List<IClientAccount> GetAll();

        IClientAccount GetAccountById(Guid id);

        IClientAccount GetAccountByEmail(string pEmail);

        IClientAccount GetAccountByServerServerName(string pServerUserName);

        List<string> GetPathPermissionsForWorkspace(string workspaceName);

        /// <summary>
        /// There are three Logon overloads: one takes stored LocalAccount records, one takes client
        /// accounts, and one takes no argument.
        /// </summary>
        IEnumerable<IClientAccount> Logon(IEnumerable<LocalAccount> accounts);

        List<IClientAccount> GetLoggedOnAccounts();

        List<IClientAccount> GetLoggedOffAccounts();

        IEnumerable<IClientAccount> Logon();

        IEnumerable<IClientAccount> Logon(IEnumerable<IClientAccount> accounts);

        void UpdateAccount(Guid accountID);

        void UpdateAccount(IClientAccount account);
    }
}
