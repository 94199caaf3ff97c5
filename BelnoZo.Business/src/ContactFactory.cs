/*
 * Answers contact lookups by filtering the base factory's cached contacts on the account's ID, so
 * each query scans the whole cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Business
{
    /// <summary>Written from IContactFactory and its callers (068 contact screens): the contacts of each account.</summary>
    public class ContactFactory : global::Utilities.CachedFactory<Contact>, IContactFactory
    {
        private static IContactFactory _objFactory;

        public static IContactFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new ContactFactory();
            return _objFactory;
        }

        public List<Contact> getByAccount(Account objAcc) => CachedObjects.Where(c => c.AccountID == objAcc.ID).ToList();

        public Contact getByEmailAndAccount(string sEmail, Account objAcc) =>
            getByAccount(objAcc).FirstOrDefault(c => string.Equals(c.Email, sEmail, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// getByAccount builds a new list, so Delete runs over that snapshot rather than over
        /// CachedObjects itself.
        /// </summary>
        public void deleteByAccount(Account objAcc) => getByAccount(objAcc).ForEach(Delete);
    }
}
