/*
 * Supplies the accounts to authenticate and the per-request wait limit.
 */
using Connection.Auth;
using System.Collections.Generic;

namespace Connection.Providers
{
    public interface IAuthInfoProvider
    {
        int WebRequestTimeOut { get; }
        List<AuthInfo> GetAuthInfo();
    }
}
