/*
 * Event data that holds the caller's list of node events. The constructor stores that same list
 * and the property returns it, not a copy, so any handler's changes reach the sender.
 */
using SyncLib.Node;
using System;
using System.Collections.Generic;

namespace SyncLib.Archive
{
    public class NodeEventsHandledEventArgs : EventArgs
    {
        private List<INodeEvent> nodeEvents;

        public NodeEventsHandledEventArgs(List<INodeEvent> pNodeEvents)
        {
            nodeEvents = pNodeEvents;
        }

        public List<INodeEvent> NodeEvents { get { return nodeEvents; } }
    }
}
