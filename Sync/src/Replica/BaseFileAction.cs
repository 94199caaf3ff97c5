/*
 * Base for replica file operations. It holds the local replica, a file system abstraction, a
 * logger and the writer factory, and makes sure the replica's hidden temp directory exists. A
 * static hash cache is shared by every action in the process, so hash requests for the same path,
 * or path and byte range, reuse one lazily started background computation until the file's last
 * write time moves forward. VerifyFileTransfer checks a downloaded file against the source node's
 * hash.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Abstractions;
using Ignores;
using IO;
using IO.Path;
using Logging;
using Messaging;
using Messaging.Enum;
using Sync.Messaging;
using Sync.Node;
using Sync.Utilities;
using System.Xml.Serialization;
using Sync.Messaging.Enum;
using System.Threading.Tasks;
using Sync.Replica.DataDownloader;



namespace Sync.Replica
{
    public abstract class BaseFileAction
    {
        private static bool _initialized;
        protected const int BaseChunkSize = 10000000;
        protected readonly ILog Log = LogManager.GetClassLogger(typeof(FileSystemHelper));
        protected readonly FileSystem FileSystem = new FileSystem();
        protected readonly IAsyncFileWriterFactory AsyncFileWriterFactory;

        protected BaseFileAction(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory)
        {
            Replica = replica;
            AsyncFileWriterFactory = asyncFileWriterFactory;

            if (!_initialized)
            {
                _initialized = true;
            }

            // Temp directory creation is only tried once the replica has a location id, and any
            // failure is swallowed so construction does not fail on it; TransferData calls it
            // again and surfaces the error there.
            try
            {
                if (replica.LocationId != Guid.Empty)
                {
                    CreateTempDirectoryFolderIfNonExists();
                }
            }
            catch (Exception)
            {
            }
        }




        protected ILocalReplica Replica { get; }








        /// <summary>
        /// Hidden attributes are set only when the folder is created here, so an existing folder
        /// keeps its attributes; any failure is logged and thrown as FileAccessDenied.
        /// </summary>
        protected void CreateTempDirectoryFolderIfNonExists()
        {
            try
            {
                var tempFolderLocation = GlobalPathFactory.GetRootless().CreateFromAbsolutePath(string.Empty, Replica.TempDirectoryPath);

                if (!FileSystem.Directory.Exists(tempFolderLocation.Absolute))
                {
                    var mDirectoryInfo = FileSystem.Directory.CreateDirectory(tempFolderLocation.Absolute);
                    mDirectoryInfo.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to create temp directory: " + ex.Message);
                throw new SyncException(ResponseCode.FileAccessDenied, "");
            }
        }


        /// <summary>
        /// Only file nodes receive the remote creation and last-write times, and directory nodes
        /// are left unchanged; for files, both arguments must be FileNode instances because of the
        /// casts.
        /// </summary>
        protected void UpdateNode(INodeInfo pNode, INodeInfo pRemoteNode)
        {
            if (pNode.Type == NodeType.File)
            {
                (pNode as FileNode).CreationTimeUtc = (pRemoteNode as FileNode).CreationTimeUtc;
                (pNode as FileNode).LastWriteTimeUtc = (pRemoteNode as FileNode).LastWriteTimeUtc;
            }
        }

        /// <summary>
        /// Anything that is not a directory is checked as a file.
        /// </summary>
        protected bool NodeExists(INodeInfo pNode)
        {
            if (pNode.Type != NodeType.Directory)
                return FileSystem.File.Exists(pNode.Path.Absolute);
            return FileSystem.Directory.Exists(pNode.Path.Absolute);
        }


        /// <summary>
        /// Keys are the path for whole-file hashes and "path|endByte" for partial ones; wrapping
        /// the task in Lazy means a value that AddOrUpdate discards under contention never starts
        /// hashing.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (Lazy<Task<string>> hashTask, DateTime cachedAtUtc)> HashCache = new ConcurrentDictionary<string, (Lazy<Task<string>>, DateTime)>();

        protected static string CalculateFileHashForFileRange(string path, long endByte)
        {
            DateTime lastWriteUtc = File.GetLastWriteTimeUtc(path);
            string key = $"{path}|{endByte}";

            var result = HashCache.AddOrUpdate(key,
                _ => (new Lazy<Task<string>>(() => Task.Run(() => HashCalculator.CalculateHashForPartialFileContent(path, endByte, 65536))), lastWriteUtc),
                (_, existing) =>
                {
                    // An entry is replaced only when the file was written after the entry's
                    // recorded time; with write time T cached, the task is reused while the file
                    // still reports T and recomputed once it reports a later time.
                    if (existing.cachedAtUtc < lastWriteUtc)
                    {
                        return (new Lazy<Task<string>>(() => Task.Run(() => HashCalculator.CalculateHashForPartialFileContent(path, endByte, 65536))), lastWriteUtc);
                    }
                    return existing;
                });

            // The wait is at most 600,000 ms (10 minutes); on timeout the unfinished task stays
            // cached and the caller gets TimeoutException.
            const int HashCalculationTimeout = 600000;
            if (!result.hashTask.Value.Wait(HashCalculationTimeout))
            {
                throw new TimeoutException($"Hash calculation timed out for {path} (endByte={endByte})");
            }
            return result.hashTask.Value.Result;
        }

        /// <summary>
        /// maySave comes from a flag that the add and update factories set when they build a fresh
        /// entry; reusing an up-to-date entry leaves it false.
        /// </summary>
        protected static string CalculateFileHash(string path, out bool maySave)
        {
            DateTime lastWriteUtc = File.GetLastWriteTimeUtc(path);
            bool valueWasComputed = false;

            var result = HashCache.AddOrUpdate(path,
                key =>
                {
                    valueWasComputed = true;
                    return (new Lazy<Task<string>>(() => Task.Run(() => { valueWasComputed = true; return HashCalculator.CalculateHashForFile(path); })), lastWriteUtc);
                },
                (key, existing) =>
                {
                    if (existing.cachedAtUtc < lastWriteUtc)
                    {
                        valueWasComputed = true;
                        return (new Lazy<Task<string>>(() => Task.Run(() => { valueWasComputed = true; return HashCalculator.CalculateHashForFile(path); })), lastWriteUtc);
                    }
                    return existing;
                });

            const int HashCalculationTimeout = 600000;
            if (!result.hashTask.Value.Wait(HashCalculationTimeout))
            {
                throw new TimeoutException("Hash calculation timed out for " + path);
            }
            maySave = valueWasComputed;
            return result.hashTask.Value.Result;
        }

        protected bool VerifyFileTransfer
            (string pTargetFullPath, IFileNode pSourceNode)
        {
            if (!VerifyFileHash(pTargetFullPath, pSourceNode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A source node without a hash passes unchecked. Otherwise the target is hashed directly,
        /// bypassing the cache, and both hashes are compared after trimming. The source hash is
        /// then cleared, so verifying the same node again passes without a check.
        /// </summary>
        private bool VerifyFileHash(string pTargetFullPath, IFileNode pSourceNode)
        {
            if (string.IsNullOrWhiteSpace(pSourceNode.Hash))
            {
                return true;
            }
            var hashOk = HashCalculator.CalculateHashForFile(pTargetFullPath).Trim() == pSourceNode.Hash.Trim();
            pSourceNode.Hash = string.Empty;
            return hashOk;

        }


    }
}
