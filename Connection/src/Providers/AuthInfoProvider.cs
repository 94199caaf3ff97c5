/*
 * Base for account sources; subclasses set WebRequestTimeOut, the wait limit for each Auth
 * request.
 */
using Connection.Auth;
using System.Collections.Generic;

namespace Connection.Providers
{
    public abstract class AuthInfoProvider : IAuthInfoProvider
    {
        public int WebRequestTimeOut { get; protected set; }

        public abstract List<AuthInfo> GetAuthInfo();
    }
}
