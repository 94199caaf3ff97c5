/*
 * Event data naming the pool key and client of a connection whose Disconnected event fired.
 */
namespace Connection.Events
{
    public class DisconnectedEventArgs
    {
        public string Key { get; private set; }
        public Messaging.Client.ISyncClient Connection { get; private set; }

        public DisconnectedEventArgs(string key, Messaging.Client.ISyncClient connection) 
        {
            Key = key;
            Connection = connection;
        }
    }
}
