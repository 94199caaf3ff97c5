/*
 * Local accounts: creation from an id, and listing of either all accounts or only those with
 * remember-me set.
 */
using DB.Client.Entity.Local;
using DB.Repository;
using System;
using System.Collections.Generic;

namespace DB.Client.Repository.Local {
    public interface IAccountRepository : IRepository<Account> {
        Account CreateAccount(Guid id);

        List<Account> GetAccountsWithRememberMe();
        List<Account> GetAllAccounts();
    }
}
