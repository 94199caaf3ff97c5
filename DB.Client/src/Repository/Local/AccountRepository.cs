/*
 * Reads and creates accounts in the local database through the generic repository.
 */
using DB.Client.Entity.Local;
using DB.Data;
using DB.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DB.Client.Repository.Local
{
    public class AccountRepository : Repository<Account>, IAccountRepository
    {
        public AccountRepository(IBraberiaContext context) : base(context)
        {
        }

        public List<Account> GetAllAccounts()
        {
            return GetAll().ToList();
        }

        public List<Account> GetAccountsWithRememberMe()
        {
            // An account counts as remembered when PwdEnc holds any non-empty text; PwdSalt is not
            // checked.
            return Find(a => !string.IsNullOrEmpty(a.PwdEnc)).ToList();
        }

        public Account CreateAccount(Guid id)
        {
            // The given Guid replaces the ID that LocalEntity generated in its constructor,
            // because the initializer runs after the constructor.
            var a = new Account
            {
                ID = id.ToString(),
                LocalCreationDstamp = DateTime.Now
            };

            Add(a);

            return a;
        }
    }
}
