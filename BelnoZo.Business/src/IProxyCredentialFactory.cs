/*
 * Extends the cached ProxyCredential factory with ICredentials and username lists, and deletion by
 * username.
 */
using System.Collections.Generic;
using System.Net;
using Utilities;

namespace BelnoZo.Business
{
    public interface IProxyCredentialFactory : ICachedFactory<ProxyCredential>
    {
        List<ICredentials> getCredentials();
        List<string> getUsernames();
        void deleteByUsername(string pUserName);
    }
}
