/*
 * Queries and creates roaming accounts through the generic repository's Find and Add.
 */
using DB.Client.Entity;
using DB.Data;
using DB.Repository;
using System;
using System.Linq;

namespace DB.Client.Repository
{
    public class AccountRepository : Repository<Account>, IAccountRepository
    {
        public AccountRepository(IBraberiaContext context) : base(context)
        {
        }

        public Account GetAccountByServerUserName(string pServerUserName)
        {
            // Returns null when no account has that server user name; if several do, only the
            // first row from the query is returned.
            return Find(a => a.ServerUserName == pServerUserName).FirstOrDefault();
        }

        public Account CreateAccount(Guid id, string serverName)
        {
            // ID is taken from the given Guid in its hyphenated string form, and Name from
            // serverName.
            var a = new Account
            {
                ID = id.ToString(),
                Name = serverName,
                CreationDstamp = DateTime.Now
            };

            Add(a);

            return a;
        }
    }
}
