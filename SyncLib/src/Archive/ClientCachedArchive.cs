/*
 * Serves a workspace's archived node tree from an in-memory node cache instead of querying the
 * database for each listing. A directory's children are looked up in the cache by parent key and
 * wrapped as archive file or directory nodes. Each listing call restarts the base class's cache
 * timer, which the base receives with the unload interval at construction. Loading is delegated to
 * the base class through the explicit interface members.
 */
using DB.Data.Connection;
using IO;
using IO.Path;
using DaldeNor;
using Sync.Archive;
using Sync.Node;
using SyncLib.Client.DB.UnitOfWork;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.Archive
{
    public class ClientCachedArchive : CachedArchive, IClientCachedArchive
    {
        private readonly ISqlLiteInfo DBInfo;

        public ClientCachedArchive(IRootNode rootPath, string workspaceName, ISqlLiteInfo pDBInfo, double pCacheUnloadInterval) : base(rootPath, workspaceName, pCacheUnloadInterval)
        {
            DBInfo = pDBInfo;
        }
        /// <summary>
        /// Unlike ClientArchive, this returns a ClientUnitOfWork; the workspace name is ignored.
        /// </summary>
        protected override DB.UnitOfWork.IWorkspaceUnitOfWork GetUnitOfWork(string workspaceName)
        {
            return new SyncLib.Client.DB.ClientUnitOfWork(DBInfo);
        }


        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here without reaching the base.
            if (disposed)
            {

                return;
            }

            base.Dispose(disposing);

        }
        /// <summary>
        /// This is not an iterator, so the timer reset runs at the call and again on every
        /// recursive call. Events come out depth-first, each directory followed by its descendants.
        /// </summary>
        public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
        {
            base.ResetCacheTimer();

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

        public IEnumerable<INodeInfo> GetDirectoriesChildren(List<IPath> paths)
        {
            // As an iterator, this reset runs when enumeration starts, not when the method is
            // called.
            base.ResetCacheTimer();

            foreach (var path in paths)
            {
                foreach (var child in GetDirectoryChildren(path))
                {
                    yield return child;
                }
            }
        }

        public IEnumerable<INodeInfo> GetDirectoryChildren(IPath path)
        {
            base.ResetCacheTimer();

            // ToList takes a snapshot of the cached children before any node is yielded; entries
            // that are neither file nor directory are skipped below.
            var allNodes = nodeCache.GetAllFromKey(path.Key, CachedArchive.PARENT_KEY_KEYSTORE_NAME).ToList();

            foreach (var item in allNodes)
            {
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

        event System.EventHandler<LoadedEventArgs> ILoadable.Loaded
        {
            add { base.Loaded += value; }
            remove { base.Loaded -= value; }
        }

        bool ILoadable.IsLoaded => base.IsLoaded;

        IEnumerable<LoadStateResult> ILoadable.LoadingState => base.LoadingState;

        /// <summary>
        /// These explicit ILoadable members forward to the base class, so loading through the
        /// interface and through the class behave alike.
        /// </summary>
        void ILoadable.Load()
        {
            base.Load();
        }

        System.Threading.Tasks.Task ILoadable.LoadAsync()
        {
            return base.LoadAsync();
        }
    }
}
