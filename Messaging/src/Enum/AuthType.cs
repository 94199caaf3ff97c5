/*
 * Tags a connection's role; SyncServer only tracks and de-duplicates Client connections.
 */
namespace Messaging.Enum
{
    public enum AuthType { Client, Server }
}
