namespace Sync.Replica
{
    using System;
    using IPath = IO.Path.IPath;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Threading.Tasks;
    using Archive;
    using DeltaSync.DornevioFile;
    using IO;
    using IO.Path;
    using Logging;
    using global::Messaging;
    using global::Messaging.Enum;
    using Messaging.Enum;
    using Node;
    using Unity;
    using Unity.Resolution;
    using Utilities;
    using Path = System.IO.Path;

    /// <summary>
    /// Entry point for replica file operations. Most methods delegate to a single-use action object
    /// built with the same replica and writer factory.
    /// </summary>
    public class FileSystemHelper
    {
        private Guid _syncId;
        private ILocalReplica Replica { get; set; }
        private IFileSystem fileSystem { get; set; }
        private readonly ILog log = LogManager.GetClassLogger(typeof(FileSystemHelper));
        private readonly IAsyncFileWriterFactory asyncFileWriterFactory;

        private FileSystemHelper()
        {
        }

        /// <summary>
        /// The private parameterless constructor prevents creation without a replica.
        /// </summary>
        public FileSystemHelper(ILocalReplica pReplica, IFileSystem fs, IAsyncFileWriterFactory pAsyncFileWriterFactory) : this()
        {
            Replica = pReplica;
            fileSystem = fs;
            asyncFileWriterFactory = pAsyncFileWriterFactory;
        }

        /// <summary>
        /// Get n bytes from an offset in an existing file.
        /// </summary>
        /// <returns>If the start offset + number of bytes is bigger then the file size, the bytes past EOF are left zero.</returns>
        /// <exception cref="SyncException">Thrown if file doesn't exist.</exception>
        public byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte)
        {
            return new GetFile(Replica, asyncFileWriterFactory).Execute(pNode, pStartByte, pEndByte);
        }

        public Task AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
        {
            return new AddFileAction(Replica, asyncFileWriterFactory).Execute(pNode, pRemoteReplica, transferType);
        }

        public Task UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
        {
            return new UpdateFileAction(Replica, asyncFileWriterFactory).Execute(pNode, pRemoteReplica, transferType);
        }

        /// <summary>
        /// Passing an empty delta means the result is built from the local file and that delta
        /// alone.
        /// </summary>
        public async Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica)
        {
            await UpdateFileRsync(pNode, pRemoteReplica, new BraberiaFileDelta());
        }

        public Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delta)
        {
            return new UpdateFileRsync(Replica, asyncFileWriterFactory).Execute(pNode, pRemoteReplica, delta);
        }

        public List<IFileNode> GetFiles(IPath path)
        {
            return new GetFiles(Replica, asyncFileWriterFactory).Execute(path);
        }

        /// <summary>
        /// Get all directories in the given path.
        /// </summary>
        public List<IDirectoryNode> GetDirectories(IPath path)
        {
            string[] directoryPaths = fileSystem.Directory.GetDirectories(path.Absolute);
            var directories = new List<IDirectoryInfo>();

            foreach (string directoryPath in directoryPaths)
            {
                IDirectoryInfo directory = fileSystem.DirectoryInfo.FromDirectoryName(directoryPath);

                // Reparse points are skipped so that linked folders are never traversed.
                if (directory.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    //it is a symbolic link
                    continue;
                }

                directories.Add(directory);
            }

            return LocalDirectoryNode.GetDirectoryNodes(new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), directories.ToArray());
        }

        public void AddDirectory(IDirectoryNode pNode)
        {
            new AddDirectory(Replica, asyncFileWriterFactory).Execute(pNode);
        }

        public bool NodeExists(INodeInfo nodeInfo)
        {
            return NodeExists(nodeInfo.Path);
        }

        public bool NodeExists(IPath path)
        {
            return fileSystem.File.Exists(path.Absolute) || fileSystem.Directory.Exists(path.Absolute);
        }

        public void UpdateNode(INodeInfo pNode, INodeInfo pRemoteNode)
        {
            // Only files carry timestamps to copy. Folders are left untouched. Both nodes must be
            // FileNode instances, or the cast yields null and the assignment throws.
            if (pNode.Type == NodeType.File)
            {
                (pNode as FileNode).CreationTimeUtc = (pRemoteNode as FileNode).CreationTimeUtc;
                (pNode as FileNode).LastWriteTimeUtc = (pRemoteNode as FileNode).LastWriteTimeUtc;
            }
        }

        public void UpdateNode(INodeInfo pNode)
        {
            new UpdateNode(Replica, asyncFileWriterFactory).Execute(pNode);
        }

        /// <summary>
        /// The node type decides which kind of entry must exist. Any non-directory type is checked
        /// as a file.
        /// </summary>
        public bool RenamedNodeExists(INodeInfo pNode)
        {
            return pNode.Type != NodeType.Directory ? fileSystem.File.Exists(pNode.Path.Absolute) : fileSystem.Directory.Exists(pNode.Path.Absolute);
        }

        public bool RenamedNodeExists(IPath path)
        {
            return fileSystem.File.Exists(path.Absolute) || fileSystem.Directory.Exists(path.Absolute);
        }

        public bool TryGetNode(IPath path, out INodeInfo node)
        {
            // Folders are checked before files, so a path that is a folder always yields a folder
            // node.
            if (fileSystem.Directory.Exists(path.Absolute))
            {
                node = new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(path.Absolute));
                return true;
            }
            if (fileSystem.File.Exists(path.Absolute))
            {
                node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                    new ResolverOverride[]
                    {
                            new DependencyOverride(typeof (IRootNode), Replica.Root.Root),
                            new DependencyOverride(typeof (IFileInfo), fileSystem.FileInfo.FromFileName(path.Absolute))
                    });
                return true;
            }
            node = null;
            return false;
        }

        /// <summary>
        /// Every requested path ends up in exactly one of the two outputs. A path given twice that
        /// is not found makes Dictionary.Add throw.
        /// </summary>
        public void GetNodes(List<IPath> pRelativePaths,
            out List<INodeInfo> foundNodes,
            out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<INodeInfo>();
            errorsOnNodePaths = new Dictionary<IPath, ResponseCode>();
            foreach (IPath path in pRelativePaths)
            {
                if (TryGetNode(path, out INodeInfo node))
                {
                    foundNodes.Add(node);
                }
                else
                {
                    errorsOnNodePaths.Add(path, ResponseCode.NODE_NOT_FOUND_IN_ARCHIVE);
                }
            }
        }

        public List<INodeInfo> GetChildNodes(IPath path)
        {
            var paths = new List<string>(fileSystem.Directory.GetFiles(path.Absolute));
            // Files come before folders in the result. Entries that vanish between the listing and
            // the existence checks are silently dropped.
            paths.AddRange(new List<string>(fileSystem.Directory.GetDirectories(path.Absolute)));

            var nodes = new List<INodeInfo>();
            foreach (string child in paths)
            {
                if (fileSystem.Directory.Exists(child))
                {
                    nodes.Add(new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(child)));
                }
                else if (fileSystem.File.Exists(child))
                {
                    ILocalFileNode node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                        new ResolverOverride[]
                        {
                        new DependencyOverride(typeof (IRootNode), Replica.Root.Root),
                        new DependencyOverride(typeof (IFileInfo), fileSystem.FileInfo.FromFileName(child))
                        });
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        public IFileNode GetFileNode(IPath path)
        {
            if (fileSystem.File.Exists(path.Absolute))
            {
                return SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                    new ResolverOverride[]
                    {
                        new DependencyOverride(typeof (IRootNode), Replica.Root.Root),
                        new DependencyOverride(typeof (IFileInfo), fileSystem.FileInfo.FromFileName(path.Absolute))
                    });
            }

            throw new SyncException(ResponseCode.FILE_NOT_FOUND, "");
        }

        public IDirectoryNode GetDirectoryNode(IPath path)
        {
            if (fileSystem.Directory.Exists(path.Absolute))
            {
                return new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(path.Absolute));
            }

            throw new SyncException(ResponseCode.FILE_NOT_FOUND, "");
        }

        public void Delete(IPath path, NodeType pNodeType)
        {
            new Delete(Replica, asyncFileWriterFactory).Execute(path, pNodeType);
        }

        public BraberiaFileSignature GetFileSignature(IPath path)
        {
            // The whole file is read, so the signature reflects its state at the time of the call.
            using (var stream = new FileStream(path.Absolute, FileMode.Open, FileAccess.Read))
            {
                return DeltaSync.DeltaSync.ComputeSignature(stream);
            }
        }

        public BraberiaFileDelta GetFileDelta(IPath path, BraberiaFileSignature signature)
        {
            using (Stream stream = new FileStream(path.Absolute, FileMode.Open, FileAccess.Read))
            {
                return DeltaSync.DeltaSync.ComputeDelta(signature, stream);
            }
        }

        [Obsolete("Use CalculateFileHash(string, out bool) instead")]
        public string CalculateFileHash(IFileNode pSourceNode, out bool maySave)
        {
            return CalculateFileHash(pSourceNode.Path.Absolute, out maySave);
        }

        public string CalculateFileHash(string path, out bool maySave)
        {
            return new CalculateFileHash(Replica, asyncFileWriterFactory).Execute(path, out maySave);
        }

        /// <summary>
        /// Compare two hashes of file pieces.
        /// </summary>
        /// <param name="pFileNode">File node.</param>
        /// <param name="pTempFileHash">Temp file hash.</param>
        /// <param name="pTempFileSize">Temp file size.</param>
        public bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime lastWriteTime)
        {
            return new FileResumeAllowed(Replica, asyncFileWriterFactory).Execute(pFileNode, pTempFileHash, pTempFileSize, lastWriteTime);
        }
        #region Path caluculation

        /// <summary>
        /// Sets the sync identifier that these path calculations use.
        /// </summary>
        public void SetSyncId(DaldeNor.IIdentifiable uniqueId)
        {
            _syncId = uniqueId.UniqueId;
        }

        /// <summary>
        /// Creates parent folders for a new node on the client side (must not be used on the server side).<br />
        /// We are assuming that the full folder path to the new node will be created on the client side
        /// (In this scenario it is possible that intermediate nodes will be skipped due to incorrectly syncronized state - eg. threaded uploads).
        /// All folder threads are searched for missing parent relative paths.<br />
        /// Deepest missing folder will always be the first one to be created.<br />
        /// Parent folders don't have any checkpoint (are never uploaded to the server).
        /// They just put the metadata to the archive in case we need to create a new node on them.
        /// </summary>
        /// <param name="path">A path representing a new archive node</param>
        /// <param name="directoryCreatedAction">Action invoked when directory created (client side only)</param>
        public void CreateParentsForNode(IPath path, Action<IDirectoryNode, string> directoryCreatedAction = null)
        {
            //Folders on the local file system might be in sync with the archive
            if (fileSystem.Directory.Exists(path.Parent.Absolute) && Replica.Archive.TryGetNode(path.Parent, out INodeInfo node))
            {
                // Nothing is created when the parent exists both on disk and in the archive. If it
                // exists in only one of them, the whole chain is walked.
                return;
            }

            //Get path parts for new node (path.Parent)
            List<string> relPathParts = PathHelper.GetRelativePath(Replica.Root.Path.Absolute, path.Parent.Absolute).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            //skip the relative path for each directory node, only work with relative paths
            string currentRelPath = "";

            // Path parts are walked from the root downward, so each folder exists before its child
            // is handled. For "a/b/c" the steps are "a\", then "a\b\", then "a\b\c\".
            for (int i = 0; i < relPathParts.Count; i++)
            {
                var dirPath = relPathParts[i];
                // currentRelPath always ends with the separator, which marks it as a folder path
                // for SyncDirectoryNode.
                currentRelPath += string.Format("{0}{1}", dirPath, Path.DirectorySeparatorChar);

                try
                {
                    IDirectoryNode newNode = new SyncDirectoryNode(Replica.Root.Root, currentRelPath);
                    // A folder that exists on disk but not in the archive is reported through the
                    // callback without being created again, so the archive can record it.
                    if (fileSystem.Directory.Exists(newNode.Path.Absolute))
                    {
                        //local directory exist, check if archive has it
                        if (!Replica.Archive.TryGetNode(newNode.Path, out _))
                        {
                            //deleted by the sender, but no results were received (due to Sqlite connections exception or sender crash)

                            //no node found but directored on the disk exists
                            //syncNode has been deleted by the sender but the result has not been received (the results are received at the end of transfer only)
                            //possible failure scenario - sender successfully deleted the node but the sql connection failed or the sender application crashed
                            //this is most likely scenario, because this method must be called before the node is added to the archive (CacheTreeMap)
                            //another scenario is an addition of the new node in progress on another thread, this means they were somehow ignored,
                            //the other thread has marked them as completed, but they are not on archive

                            directoryCreatedAction?.Invoke(newNode, currentRelPath);
                        }
                    }
                    else
                    {
                        AddDirectory(newNode);
                        directoryCreatedAction?.Invoke(newNode, currentRelPath);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Creating parent folders for " + path.Relative + " failed", e);

                    // The failure is logged with the target path and rethrown, so the folders
                    // created earlier in the chain stay in place.
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates parent folders for a new node on the server side (must not be used on the client side).<br />
        /// Only the full path from the startig point is being created. <br />
        /// Deepest missing folder will always be the first one to be created.<br />
        /// Parent folders don't have any checkpoint (are never uploaded to the server).
        /// They just put the metadata to the archive in case we need to create a new node on them.
        /// </summary>
        /// <param name="path">A path representing a new archive node</param>
        /// <param name="pParentStartingPoint">Parent node down to which to check for path parts</param>
        /// <param name="directoryCreatedAction">Action invoked when directory created (client side only)</param>
        public void CreateParentsForNode(IPath path, IDirectoryNode pParentStartingPoint, Action<IDirectoryNode, string> directoryCreatedAction = null)
        {
            //Cut the beginning from the parent starting point
            string parent = path.Parent.Absolute.Substring(pParentStartingPoint.Path.Absolute.Length).TrimStart(Path.DirectorySeparatorChar);
            // The parent is rebuilt from the starting point, so only the part of the path below it
            // is trimmed. The parent must lie under pParentStartingPoint, or the Substring call
            // throws or cuts the path wrongly.
            string parentToBeCreated = string.Format("{0}{1}{2}", pParentStartingPoint.Path.Absolute, Path.DirectorySeparatorChar, parent);

            //Get path parts for new node (path.Parent)
            List<string> relPathParts = PathHelper.GetRelativePath(Replica.Root.Path.Absolute, parentToBeCreated).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            //skip the relative path for each directory node, only work with relative paths
            string currentRelPath = "";

            // The walk still runs from the replica root. Folders above the starting point are
            // included, but existing ones are only reported when the archive lacks them.
            for (int i = 0; i < relPathParts.Count; i++)
            {
                var dirPath = relPathParts[i];
                currentRelPath += string.Format("{0}{1}", dirPath, Path.DirectorySeparatorChar);

                try
                {
                    IDirectoryNode newNode = new SyncDirectoryNode(Replica.Root.Root, currentRelPath);
                    if (fileSystem.Directory.Exists(newNode.Path.Absolute))
                    {
                        //local directory exist, check if archive has it
                        if (!Replica.Archive.TryGetNode(newNode.Path, out _))
                        {
                            //no node found but directored on the disk exists

                            directoryCreatedAction?.Invoke(newNode, currentRelPath);
                        }
                    }
                    else
                    {
                        // Missing folders are created before the callback runs, so the callback
                        // can rely on the folder existing.
                        AddDirectory(newNode);
                        directoryCreatedAction?.Invoke(newNode, currentRelPath);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Creating parent folders for " + path.Relative + " failed", e);

                    throw;
                }
            }
        }
        #endregion
    }
}
