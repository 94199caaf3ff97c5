/*
 * Serves a workspace's archived node tree by reading the database described by the stored
 * connection info, with no in-memory cache. Directory listings are read through a unit of work
 * built from that info. Each row becomes an archive file or directory node under the archive root.
 * GetChildNodeEvents walks these listings recursively to turn one node event into events for every
 * descendant. The loading members report an archive that is already loaded, so callers need no
 * load step first.
 */
using DB.Data.Connection;
using IO;
using IO.Path;
using Logging;
using DaldeNor;
using Sync.Archive;
using Sync.Node;
using SyncLib.Client.DB.UnitOfWork;
using SyncLib.DB;
using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.Archive
{
    public class ClientArchive : Sync.Archive.Archive, IClientArchive
    {
        private readonly ISqlLiteInfo DBInfo;

        public bool IsLoaded => true;

        public IEnumerable<LoadStateResult> LoadingState => new List<LoadStateResult>();

        /// <summary>
        /// Handlers added here are discarded, so no Loaded notification reaches a subscriber
        /// through this interface.
        /// </summary>
        event System.EventHandler<LoadedEventArgs> ILoadable.Loaded
        {
            add { }
            remove { }
        }

        public ClientArchive(IRootNode rootPath, string workspaceName, ISqlLiteInfo pDBInfo) : base(rootPath, workspaceName)
        {
            DBInfo = pDBInfo;
        }


        /// <summary>
        /// The workspace name is ignored; every unit of work is built from the connection info
        /// given at construction.
        /// </summary>
        protected override DB.UnitOfWork.IWorkspaceUnitOfWork GetUnitOfWork(string workspaceName)
        {
            return new SyncLib.Client.DB.WorkspaceUnitOfWork(DBInfo);
        }

        /// <summary>
        /// Depth-first: each directory's event is followed at once by its descendants' events. For
        /// example, children B (holding g) and f, read in that order, give B, g, f. Every child
        /// event copies the parent's event type and flags and is marked CHILD.
        /// </summary>
        public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
        {
            List<INodeEvent> returnList = new List<INodeEvent>();

            foreach (var item in GetDirectoryChildren(nodeEvent.Node.Path))
            {
                if (item.Type == NodeType.Directory)
                {
                    var childnodeEvent = new NodeEvent(item, nodeEvent.EventType, SyncPathType.CHILD, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    returnList.Add(childnodeEvent);
                    returnList.AddRange(GetChildNodeEvents(childnodeEvent));
                }

                if (item.Type == NodeType.File)
                {
                    var childnodeEvent = new NodeEvent(item, nodeEvent.EventType, SyncPathType.CHILD, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
                    returnList.Add(childnodeEvent);
                }

            }

            return returnList;
        }

        public IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> pPaths)
        {
            foreach (var path in pPaths)
            {
                foreach (var child in GetDirectoryChildren(path))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// This is an iterator, so the database query runs only when enumeration starts, not when
        /// the method is called.
        /// </summary>
        public IEnumerable<INodeInfo> GetDirectoryChildren(IPath pPath)
        {
            List<Node> returnList = new List<Node>();

            var unitOfWork = base.GetCorrectUnitOfWork(workspaceName);
            // The unit of work is disposed after the query only when no continuous connection is
            // open; otherwise using receives null and disposes nothing.
            using (continuousDatabaseConnection == null ? unitOfWork : null)
            {
                try
                {
                    returnList = (unitOfWork as SyncLib.Client.DB.UnitOfWork.IClientIWorkspaceUnitOfWork).Nodes.GetChildNodesByParentKeys(new List<string> { pPath.Key });
                }
                catch (System.Exception e)
                {
                    // The exception is rethrown after logging, so the caller still sees the
                    // original failure.
                    log.Debug("Try get directory children failed for directory " + pPath.Key, e);
                    throw;
                }
            }

            foreach (var item in returnList)
            {
                // Rows that are neither file nor directory yield nothing.
                if (item.GetNodeType() == NodeType.File)
                {
                    yield return new ArchiveFileNode(new ArchiveRootNode(root.Path), item);
                }

                else if (item.GetNodeType() == NodeType.Directory)
                {
                    yield return new ArchiveDirectoryNode(new ArchiveRootNode(root.Path), item);
                }
            }
        }

        public void Load()
        {
        }

        public System.Threading.Tasks.Task LoadAsync()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
