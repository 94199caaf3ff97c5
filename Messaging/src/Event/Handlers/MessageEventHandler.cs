/*
 * Abstract base for event handlers; each subclass reports its details as a list of strings from
 * Info.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Messaging.Event.Handlers
{
    public abstract class MessageEventHandler
    {
        public abstract List<string> Info();

        protected MessageEventHandler()
        {

        }
    }
}
