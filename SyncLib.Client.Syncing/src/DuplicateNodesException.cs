/*
 * Exception for duplicate nodes that records which origin the clashing path came from; the message
 * defaults to empty.
 */
using Problems.Sync;
using System;

namespace SyncLib.Client.Syncing
{
    public class DuplicateNodesException : Exception
    {
        public PathOrigin Origin { get; private set; }

        public DuplicateNodesException(PathOrigin pPathOrigin, String pMessage = "")
            : base(pMessage)
        {
            this.Origin = pPathOrigin;
        }
    }
}
