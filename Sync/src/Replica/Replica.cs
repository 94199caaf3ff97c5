/*
 * Defines the common base for replicas. Node lookup, child listing, hashing and event
 * acknowledgement are abstract, while this class supplies the caller name used in cancellation and
 * a once-only disposal chain backed by a finalizer.
 */
using System;
using System.Collections.Generic;
using DaldeNor;
using IO;
using IO.Path;
using Messaging.Client;
using SyncLib.DB;
using SyncLib.DB.Models;
using System.Threading.Tasks;
using System.Threading;
using Messaging.Enum;

namespace Sync.Replica
{
    public abstract class Replica : CancellableByToken, IReplica
    {
        protected readonly string CALLER;
        private readonly object objectLock = new object();
        private bool disposed;

        public Replica()
        {
            // GetType() returns the runtime type, so a subclass instance gets its own class name,
            // not "Replica".
            CALLER = GetType().Name;
        }

        public string WorkspaceName { get; protected set; }
        public virtual CancellationToken SyncCancellationToken { get; set; }

        public abstract bool TryGetNode(IPath pPath, out INodeInfo node);
        public abstract void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths);
        public abstract List<INodeInfo> GetChildNodes(IPath pPath);
        public abstract List<INodeInfo> GetChildNodes(List<IPath> pPaths);
        public abstract bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime creationTimeUtc);
        public abstract Task<List<IFileNode>> CalculateFileHash(List<IPath> paths);
        public abstract void EventHandled(Event @event);
        public abstract bool TryGetFileNode(IPath pPath, out IFileNode fileNode);
        public abstract bool TryGetDirectoryNode(IPath pPath, out IDirectoryNode directoryNode);

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // The flag is set before the base call, so a second Dispose, whether explicit or from
            // the finalizer, returns at once.
            disposed = true;
            base.Dispose(disposing);
        }

        ~Replica()
        {
            // Passes disposing as false, so overrides such as LocalReplica's skip releasing
            // managed objects like the archive here.
            Dispose(false);
        }
    }
}
