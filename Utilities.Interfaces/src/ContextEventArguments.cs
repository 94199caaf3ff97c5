/*
 * Event data for a context event: an identifier, an event type, a path and a response string.
 */
using ShellExtension.Data;
using System;

namespace Utilities.Interfaces
{
    public class ContextEventArguments : EventArgs
    {
        public String ID { get; set; }
        public ContextEventType Type { get; set; }
        public String Path { get; set; }
        public String Response { get; set; }
    }
}
