/*
 * Event arguments that carry a list of node events, exposed through a read-only property.
 */
using Sync.Node;
using System;
using System.Collections.Generic;

namespace Sync.Archive
{
    public class NodeEventsHandledEventArgs : EventArgs
    {
        private List<INodeEvent> nodeEvents;

        public NodeEventsHandledEventArgs(List<INodeEvent> pNodeEvents)
        {
            // Stores the caller's list reference without copying it, so later changes to that list
            // show through NodeEvents.
            nodeEvents = pNodeEvents;
        }

        public List<INodeEvent> NodeEvents
        {
            get { return nodeEvents; }
        }
    }
}
