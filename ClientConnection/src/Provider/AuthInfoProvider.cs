/*
 * Supplies authentication details by turning each stored client account into an AuthInfo, and
 * keeps the web request timeout passed at construction.
 */
using AuthenticatedConnection.Auth;
using AuthenticatedConnection.Providers;
using Client.Accounts;
using System.Collections.Generic;
using System.Linq;

namespace ClientConnection.Provider
{
    public class AuthInfoProvider : AuthenticatedConnection.Providers.AuthInfoProvider
    {
        private readonly IClientAccounts accounts;

		public AuthInfoProvider(IClientAccounts pAccounts, int pWebRequestTimeout)
        {
            accounts = pAccounts;
            WebRequestTimeOut = pWebRequestTimeout;
        }

        public override List<AuthInfo> GetAuthInfo()
        {
            // Produces one entry per account, in GetAll's order, and an empty account list yields
            // an empty list.
            return accounts.GetAll().Select(account => new AuthInfo {UserName = account.ServerUserName, Token = account.Token}).ToList();
        }
    }
}
