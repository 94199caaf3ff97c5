/*
 * Base for the ClientInfo passed to each Connect call.
 */
using Messaging.Client;

namespace Connection.Providers
{
    public abstract class ClientInfoProvider : IClientInfoProvider
    {
        public abstract ClientInfo GetClientInfoSettings();
    }
}
