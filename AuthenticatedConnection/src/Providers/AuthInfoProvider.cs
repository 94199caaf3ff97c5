/*
 * Base for auth providers: subclasses supply the accounts and set WebRequestTimeOut, which
 * Authorizer passes to Task.Wait as milliseconds.
 */
using AuthenticatedConnection.Auth;
using System.Collections.Generic;

namespace AuthenticatedConnection.Providers
{
    public abstract class AuthInfoProvider : IAuthInfoProvider
    {
		public int WebRequestTimeOut { get; protected set; }
        public abstract List <AuthInfo> GetAuthInfo();
    }
}
