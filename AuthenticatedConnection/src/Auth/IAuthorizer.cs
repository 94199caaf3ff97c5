/*
 * Contract for authenticating a provider's accounts over a connection, handing back succeeded and
 * failed accounts as out lists.
 */
using AuthenticatedConnection.Providers;
using Messaging.Client;
using System.Collections.Generic;

namespace AuthenticatedConnection.Auth
{
    public interface IAuthorizer
    {
        bool Authenticate(IAuthInfoProvider authInfoProvider, ISyncClient connection, out List<AuthInfo> authenticatedAuths, out List<AuthInfo> failedAuths);
    }
}
