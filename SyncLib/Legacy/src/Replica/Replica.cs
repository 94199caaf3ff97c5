/*
 * Defines the shared contract of a replica: abstract operations to read nodes, maintain the
 * archive index, apply changes, and exchange rsync signatures and deltas, which subclasses such as
 * RemoteReplica implement. It inherits cancellation support and holds the workspace name and a
 * settable SyncCancellationToken that RemoteReplica passes to most of its requests. Disposal is
 * guarded by a flag, so the base dispose runs once, and a finalizer calls it with disposing set to
 * false.
 */
using IO;
using IO.Path;
using Logging;
using DornevioLibrsync.DornevioFile;
using SyncLib.Cancellation;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using IO.Utils;
using System.Threading.Tasks;
using SyncLib.Messaging.Utils;
using SyncLib.Messaging.Exceptions;
using SyncLib.Messaging.Enum;

namespace SyncLib.Replica
{
    public abstract class Replica : CancellableByToken, IReplica
    {
        protected readonly string CALLER;
        public Replica()
        {
            // GetType is not virtual and returns the runtime type, so CALLER holds the concrete
            // subclass's name rather than "Replica".
            this.CALLER = base.GetType().Name;
        }

        private readonly object objectLock = new object();
        #region IDisposable Support
        private bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns here, so base.Dispose runs at most once through this
            // override.
            if (disposed)
                return;
            this.disposed = true;
            base.Dispose(disposing);
        }

        ~Replica()
        {
            // Passes false so the dispose chain knows it was reached from the finalizer rather
            // than an explicit Dispose call.
            this.Dispose(false);
        }
        #endregion

        #region Read Data
        public string WorkspaceName { get; protected set; }

        /// <summary>
        /// Virtual and publicly settable, so callers can assign a new token per sync run and
        /// subclasses can override how it is stored.
        /// </summary>
        public virtual System.Threading.CancellationToken SyncCancellationToken { get; set; }

        #region Get Nodes/Childs
        public abstract bool TryGetNode(IPath pPath, out INodeInfo node);
        public abstract void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, global::Messaging.Enum.ResponseCode> errorsOnNodePaths);
        public abstract List<INodeInfo> GetChildNodes(IPath pPath);
        public abstract List<INodeInfo> GetChildNodes(List<IPath> pPaths);
        #endregion
        public abstract IFileNode CalculateFileHash(IPath pPath);

        #endregion

        #region Modify Data
        public abstract void ClearEvents();

        #region Archvie
        public abstract void IndexFullArchive();
        public abstract Task IndexFullArchiveAsync();
        public abstract void ReindexPath(IPath pPath);
        public abstract Task ReindexPathAsync(IPath pPath);
        public abstract void ReindexPaths(List<IPath> pPaths);
        public abstract Task ReindexPathsAsync(List<IPath> pPaths);
        #endregion 



        #endregion 

        #region Replicate Data
        public abstract void EventHandled(Event @event);

        public abstract void Delete(IPath pPath, NodeType pNodeType);
        public abstract void AddDirectory(IDirectoryNode pNode);
        public abstract bool TryGetFileNode(IPath pPath, out IFileNode fileNode);
        public abstract bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);
        public abstract void UpdateNode(INodeInfo pNode);
        public abstract BraberiaFileSignature GetFileSignature(IPath pPath);
        public abstract BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature);
        #endregion
    }
}
