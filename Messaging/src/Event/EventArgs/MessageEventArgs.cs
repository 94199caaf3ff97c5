/*
 * Wraps one settable string key, given to the constructor, as event data.
 */
namespace Messaging.Event.EventArgs
{
    public class MessageEventArgs
    {
        public string Key { get; set; }

        public MessageEventArgs(string key)
        {
            Key = key;
        }
    }
}
