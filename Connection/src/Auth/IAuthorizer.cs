/*
 * Contract for logging accounts onto a connection, reporting succeeded and failed accounts
 * separately.
 */
using Connection.Providers;
using Messaging.Client;
using System.Collections.Generic;

namespace Connection.Auth
{
    public interface IAuthorizer
    {
        bool Authenticate(IAuthInfoProvider authInfoProvider, ISyncClient connection, out List<AuthInfo> authenticatedAuths, out List<AuthInfo> failedAuths);
    }
}
