/*
 * Exception for a dropped client connection; the three-argument constructor also stores the host
 * name and connection info in private properties alongside the message.
 */
using Connection.Client;
namespace Sync.Messaging
{
    public class ClientDisconnectedException : Exception
    {
        public ClientDisconnectedException(string pMessage) : base(pMessage)
        {
        }

        public ClientDisconnectedException(string pHostName, ConnectionInfo pClientInfo, string pMessage) : base(pMessage)
        {
            HostName = pHostName;
            ClientInfo = pClientInfo;
        }

        private string HostName { get; set; }
        private ConnectionInfo ClientInfo { get; set; }
    }
}
