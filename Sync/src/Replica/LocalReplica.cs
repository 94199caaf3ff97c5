/*
 * Provides the shared base for a replica backed by the local device. It holds the archive, ignore
 * filter, path factory and file-system objects, wraps the supplied root in a LocalDirectoryNode,
 * and leaves transfers, index handling and logging to subclasses. CalculateFileHash looks each
 * path up in the archive and hashes the node it finds. Dispose releases the archive before handing
 * off to Replica's disposal chain.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using DB.Data.Connection;
using DeltaSync.DornevioFile;
using Ignores;
using IO;
using IO.Path;
using Messaging.Enum;
using DaldeNor;
using Sync.Archive;
using Sync.Node;
using SyncLib.DB;

using IPath = IO.Path.IPath;
namespace Sync.Replica
{
    /// <summary>
    /// This class represents the local, physical, device 
    /// that is to be synchronized with a remote replica.
    /// </summary>
    public abstract class LocalReplica : Replica, ILocalReplica
    {
        private bool disposed;

        public Guid LocationId { get; protected set; }
        public IIgnoreFilter IgnoreFilter { get; protected set; }
        public IDirectoryNode Root { get; private set; }
        public string TempDirectoryPath { get; protected set; }
        public IDbInfo DbInfo { get; protected set; }
        public IArchive Archive { get; protected set; }
        public IPathFactory PathFactory { get; protected set; }

        protected IArchive archive;
        protected IFileSystem filesystem;
        protected IFileSystemActions fileSystemActions;
        protected IFileSystemActionsNew fileSystemActionsNew;

        protected static int _intQueueCounter;

        public LocalReplica(global::Sync.Archive.IArchive archive, IIgnoreFilter ignoreFilter, 
            ILocalRootNode rootNode, IPathFactory pathFactory, IFileSystem filesystem,
            IFileSystemActionsNew fileSystemActionsNew)
        {
            // The same archive is kept in both the protected field and the public Archive
            // property; disposal works only through the field.
            this.archive = archive;
            IgnoreFilter = ignoreFilter;
            this.filesystem = filesystem;
            this.fileSystemActionsNew = fileSystemActionsNew;

            Archive = archive;
            PathFactory = pathFactory;

            // Root wraps the injected root node together with the file system, and
            // PathEventHandler builds its on-disk nodes from Root.Root.
            Root = new LocalDirectoryNode(rootNode, filesystem);
        }


        public abstract Tuple<bool, string, Messaging.Enum.TransferType> SyncRequest();
        public abstract Task AddFile(IFileNode pNode, Messaging.Enum.TransferType transferType, IRemoteReplica pRemoteReplica);
        public abstract Task UpdateFile(IFileNode pNode, Messaging.Enum.TransferType transferType, IRemoteReplica pRemoteReplica);
        public abstract Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delata);
        public abstract void LogSyncInfo(string info);
        public abstract void LogError(string info, Exception ex);
        public abstract List<string> GetAccounts();


        public virtual void Close()
        {
            // CALLER is set by Replica to the runtime type name, so the cancellation record names
            // the concrete subclass that was closed.
            LogSyncInfo(string.Format("Closing local replica: {0}", WorkspaceName));
            Cancel(new CancellationInfo(CALLER, "Close"));
        }

        public abstract byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte);
        public abstract void CreateParentsForNode(IPath pPath, bool skipNodeCreation = false);

        public abstract bool ResetIndex();
        public abstract bool IsIndexed();
        public abstract ResponseCode Delete(IPath pPath, NodeType pNodeType);
        public abstract void AddDirectory(IDirectoryNode pNode);

        public virtual PermissionResult HasAccess(IPath pPath, AccessType pAccessType)
        {
            // The default grants everything; subclasses that enforce permissions override this
            // method and HasAnyAccess.
            return PermissionResult.Allowed;
        }

        public virtual PermissionResult HasAnyAccess(AccessType pAccessType)
        {
            return PermissionResult.Allowed;
        }

        public override Task<List<IFileNode>> CalculateFileHash(List<IPath> paths)
        {
            var fileNodes = new List<IFileNode>();

            foreach (var p in paths)
            {
                IFileNode fileNode;
                // Paths are resolved through the archive, not the disk, so only nodes the archive
                // already holds can be hashed.
                if (archive.TryGetFileNode(p, out fileNode))
                {
                    bool reached;    // Ignore, not necessary for local file node.
                    // The computed hash is written onto the node the archive returned, and that
                    // same node object is added to the result.
                    fileNode.Hash = fileSystemActions.CalculateFileHash(fileNode, out reached);
                    fileNodes.Add(fileNode);
                }
                else
                {
                    // One unknown path aborts the whole call with a SyncException carrying
                    // FILE_SIZE_NOT_EQUAL and an empty message; hashes already set on earlier
                    // nodes stay set, but no list is returned.
                    throw new global::Messaging.SyncException(ResponseCode.FILE_SIZE_NOT_EQUAL, "");
                }
            }

            // All the work runs synchronously, so the returned Task is already completed.
            return Task.FromResult(fileNodes);
        }

        public override bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime creationTimeUtc)
        {
            // Delegates entirely to the file-system actions, which decide whether a partial temp
            // file can be resumed.
            return fileSystemActions.FileResumeAllowed(pFileNode, pTempFileHash, pTempFileSize, creationTimeUtc);
        }

        public virtual void SetSyncId(IIdentifiable uniqueId)
        {
        }

        public IPath GetIPathFromRelativePath(string relatinvePath)
        {
            return PathFactory.CreateFromRelativePath(relatinvePath);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The null-conditional call plus nulling the field means a repeated Dispose(true)
                // does not dispose the archive twice.
                archive?.Dispose();
                archive = null;
            }

            // Base disposal runs in every case, including the finalizer path where disposing is
            // false.
            base.Dispose(disposing);
        }
    }
}
