/*
 * Gives the authenticated connection one credential per logged-on account, using the account's
 * email as user name together with its token, and stores the web request timeout passed to the
 * constructor.
 */
using AuthenticatedConnection.Auth;
using BelnoZo.Business;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Presentation.Provider
{
  public class AuthInfoProvider : AuthenticatedConnection.Providers.AuthInfoProvider
  {
    public AuthInfoProvider(int webRequestTimeOut)
    {
      WebRequestTimeOut = webRequestTimeOut;
    }

    public override List<AuthInfo> GetAuthInfo()
    {
      return AccountFactory.getInstance().getLoggedOnAccounts().Select(account => new AuthInfo
      {
        UserName = account.Email,
        Token = account.Token
      }).ToList();
    }
  }
}
