/*
 * Holds the local and remote event lists and node lists gathered recursively under a path, as the
 * input to the recursive compare overloads.
 */
using System.Collections.Generic;
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Models;
using IO;
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
	public struct RecursivePathEntries
    {
        public List<SyncLib.DB.Models.Event> LocalEvents;
        public List<SyncLib.DB.Models.Event> RemoteEvents;
        public List<IO.INodeInfo> LocalNodes;
        public List<IO.INodeInfo> RemoteNodes;
    }
}
