/*
 * Host, port and secure flag that CreateConnection passes to ISyncClient.Connect.
 */
namespace Connection.Data
{
    public struct ConnectionSettings
    {
        public string HostName;
        public int Port;
        public bool Secure;
    }
}
