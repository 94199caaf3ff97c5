/*
 * Event data naming the pool key and client that the managers raise Conected for.
 */
namespace Connection.Events
{
    public class ConnectedEventArgs
    {
        public string Key { get; private set; }
        public Messaging.Client.ISyncClient Connection { get; private set; }

        public ConnectedEventArgs(string key, Messaging.Client.ISyncClient connection) 
        {
            Key = key;
            Connection = connection;
        }
    }
}
