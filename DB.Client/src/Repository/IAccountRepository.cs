/*
 * Roaming accounts: lookup by server user name, or creation from an id and server name.
 */
using DB.Client.Entity;
using DB.Repository;
using System;

namespace DB.Client.Repository {
    public interface IAccountRepository : IRepository<Account> {

        Account GetAccountByServerUserName(string pServerUserName);
        Account CreateAccount(Guid id, string serverName);
    }
}
