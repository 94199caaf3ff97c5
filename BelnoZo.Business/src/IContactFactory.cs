/*
 * Extends the generic Contact factory with lookups and deletion keyed by account and e-mail.
 */
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business
{
    public interface IContactFactory : IFactory<Contact>
    {
        void deleteByAccount(Account objAcc);
        List<Contact> getByAccount(Account objAcc);
        Contact getByEmailAndAccount(string sEmail, Account objAcc);
    }
}
