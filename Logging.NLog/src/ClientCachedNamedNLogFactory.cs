/*
 * Passes a new ClientNamedNLogfactory to the CachedNamedNLogfactory base constructor.
 */
using Logging;

namespace Logging.NLog
{
    public class ClientCachedNamedNLogfactory : CachedNamedNLogfactory
    {
        public ClientCachedNamedNLogfactory() : base(new ClientNamedNLogfactory())
        {
        }
    }
}
