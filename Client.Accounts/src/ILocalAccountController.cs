/*
 * Exposes the stored local accounts, either all of them or only the remember-me ones.
 */
using System.Collections.Generic;

namespace Client.Accounts
{
    public interface ILocalAccountController
    {
        List<LocalAccount> GetLocalAccounts();

        List<LocalAccount> GetRememberMeLocalAccounts();
    }
}
