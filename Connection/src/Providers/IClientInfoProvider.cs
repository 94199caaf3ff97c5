/*
 * Supplies the ClientInfo that CreateConnection passes to Connect.
 */
using Messaging.Client;

namespace Connection.Providers
{
    public interface IClientInfoProvider
    {
        ClientInfo GetClientInfoSettings();
    }
}
