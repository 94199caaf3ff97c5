/*
 * Pairs the local and remote event and node found for one path, as the input to a single
 * comparison.
 */
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Models;
using IO;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
    public struct NewPathEntries
    {
        public SyncLib.DB.Models.Event LocalEvent;
        public SyncLib.DB.Models.Event RemoteEvent;
        public IO.INodeInfo LocalNode;
        public IO.INodeInfo RemoteNode;
    }
}
