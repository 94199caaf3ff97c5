/*
 * Serves the stored proxy credentials from one lazily made factory and answers queries over its
 * cached rows: network credentials, user names, and deletion by user name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BelnoZo.Business
{
    /// <summary>Written from IProxyCredentialFactory: the stored proxy user names and passwords.</summary>
    public class ProxyCredentialFactory : global::Utilities.CachedFactory<ProxyCredential>, IProxyCredentialFactory
    {
        private static IProxyCredentialFactory _objFactory;

        public static IProxyCredentialFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new ProxyCredentialFactory();
            return _objFactory;
        }

        /// <summary>
        /// Each entry is a new NetworkCredential built from a row's Username and decrypted
        /// Password.
        /// </summary>
        public List<ICredentials> getCredentials() => CachedObjects.Select(c => c.Credentials).ToList();

        public List<string> getUsernames() => CachedObjects.Select(c => c.Username).ToList();

        /// <summary>
        /// ToList snapshots the matches before Delete runs, so every row with that user name is
        /// deleted, or none when nothing matches.
        /// </summary>
        public void deleteByUsername(string pUserName) => CachedObjects.Where(c => c.Username == pUserName).ToList().ForEach(Delete);
    }
}
