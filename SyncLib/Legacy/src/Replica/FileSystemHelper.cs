/*
 * Does the file-system work for a local sync replica through an injected IFileSystem: it serves
 * byte ranges of local files, pulls remote files into place, creates parent folders, deletes nodes
 * and builds node objects for paths. AddFile and UpdateFile fetch remote data in fixed-size chunks
 * into a temp file through an async writer, and UpdateFileRsync writes a stream built from a delta
 * instead. All three then scan the temp file, check its hash, put it over the target and copy the
 * remote node's metadata onto the local node. SetSyncId should run before downloads, because the
 * download monitors use its id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Linq;
using Logging;
using Messaging;
using Messaging.Enum;
using SyncLib.Archive;
using SyncLib.Cancellation;
using SyncLib.Syncing;
using SyncLib.Utilities;
using SyncLib.Utils.Ioc;
using SyncLib.Utils;
using IO;
using IO.Path;
using DornevioLibrsync;
using DornevioLibrsync.DornevioFile;
using Unity;
using Unity.Resolution;

namespace SyncLib.Replica
{
    /// <summary>
    /// Every operation resolves paths against the replica given to the public constructor. The temp
    /// folder holds in-progress downloads, named by an MD5 of the target's absolute path, so each
    /// target has one fixed temp file name.
    /// </summary>
    public class FileSystemHelper : IFileSystemHelper
    {
        /// <summary>
        /// Bytes requested from the remote replica per GetFile call. A 25,000,000-byte file is
        /// fetched as 0–10,000,000, 10,000,000–20,000,000 and 20,000,000–25,000,000.
        /// </summary>
        private static readonly int BASE_CHUNK_SIZE = 10000000;

        /// <summary>
        /// Passed to every DownloadDataMonitor. It stays Guid.Empty until SetSyncId is called.
        /// </summary>
        private Guid _syncId;

        private ILocalReplica Replica { get; set; }

        private IArchive ArchiveNew { get; set; }

        private IFileSystem fileSystem { get; set; }
        private string TempDirectoryPath { get; set; }
        /// <summary>
        /// Static, so the hash locker is named by the first instance created in the process and
        /// never again.
        /// </summary>
        private static bool initialized = false;

        private readonly ILog log = LogManager.GetClassLogger(typeof(FileSystemHelper));
        /// <summary>
        /// Reached only through the public constructor's this() call. It names the shared
        /// hash-calculation locker on first use.
        /// </summary>
        private FileSystemHelper()
        {
            if (!initialized)
            {
                var hashLocker = OperationLocker<string, string, HashCalculator>.Instance;
                hashLocker.Name = "HashCalculator.CalculateHashForFile";
                initialized = true;
            }
        }
        /// <summary>
        /// Remembers the replica, its temp path and the file system to use. It tries to create the
        /// temp folder only when the replica has a non-empty LocationId, and any failure there is
        /// swallowed. The download methods create the folder again before they use it.
        /// </summary>
        public FileSystemHelper(ILocalReplica pReplica, IFileSystem fs): this()
        {
            this.Replica = pReplica;
            TempDirectoryPath = pReplica.TempDirectoryPath;
            fileSystem = fs;

            try
            {
                if (pReplica.LocationId != Guid.Empty)
                {
                    CreateTempDirectoryFolderIfNonExists();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the bytes from pStartByte up to, but not including, pEndByte. For example, 100
        /// to 150 gives a 50-byte array. Open and read failures become SyncExceptions with
        /// file-specific response codes. Any other exception, including the range check's own
        /// SyncException, is rethrown unchanged.
        /// </summary>
        public byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte)
        {
            if (pNode == null)
            {
                throw new SyncException(ResponseCode.NotFound, "The node could not be found in the archive.");
            }

            if (!fileSystem.File.Exists(pNode.Path.Absolute))
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "The file [" + pNode.Path.Relative + "] could not be found on the filesystem.");
            }

            byte[] buffer;

            try
            {
                using (FileStream fs = new FileStream(pNode.Path.Absolute, FileMode.Open, FileAccess.Read))
                {
                    // A negative start, an end before the start, or a span longer than the whole
                    // file is rejected before any buffer is allocated.
                    if (pStartByte < 0 || pEndByte < pStartByte || pEndByte - pStartByte > fs.Length)
                    {
                        throw new SyncException(ResponseCode.Error, "The requested byte range of the file [" + pNode.Path.Relative + "] is not valid.");
                    }

                    buffer = new byte[pEndByte - pStartByte];

                    fs.Position = pStartByte;

                    int read = 0;

                    // Stream.Read may return fewer bytes than asked for, so the loop keeps filling
                    // from the current offset. It stops when the buffer is full or the stream
                    // reaches its end.
                    do
                    {
                        read += fs.Read(buffer, read, buffer.Length - read);
                    } while (read != buffer.Length && fs.Position < fs.Length);
                }
            }
            catch (Exception ex)
            {
                // A file deleted between the Exists check and the open surfaces here, so it is
                // reported as missing rather than as a general error.
                if (ex is FileNotFoundException || ex is NullReferenceException)
                {
                    throw new SyncException(ResponseCode.HostFileNotFound, "The file [" + pNode.Path.Relative + "] could not be found on the filesystem, possibly deleted during data transfer.");
                }

                // Access-denied and other IO errors, such as a sharing violation with a writer,
                // are reported as the file being locked for reading.
                if (ex is UnauthorizedAccessException || ex is IOException)
                {
                    throw new SyncException(ResponseCode.HostFileLockedRead, "The file [" + pNode.Path.Relative + "] could not be opened for reading.");
                }

                throw;
            }

            return buffer;
        }

        /// <summary>
        /// Download path for a file that is new to this replica. It tries the shortcut first, then
        /// fetches chunks into the temp file and waits for all writes. After that it scans and
        /// hash-checks the temp file, puts it at the target path, and finally copies the remote
        /// node's times and flags onto a freshly built local node.
        /// </summary>
        public void AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null)
        {
            if (pShortcutCandidate != null)
            {
                if (ShortcutFileSync(pShortcutCandidate, pNode))
                {
                    return; // File exists locally, shortcut complete
                }
            }

            // Created again here because the constructor may have skipped it or swallowed a
            // failure.
            CreateTempDirectoryFolderIfNonExists();

            // Joined by plain concatenation, so TempDirectoryPath must already end in a separator
            // for the file to land inside the temp folder.
            string tempFile = TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";

            // The target's parent folder must already exist; this method never creates it.
            string server = System.IO.Path.GetDirectoryName(pNode.Path.Absolute);
            if (!fileSystem.Directory.Exists(server))
            {
                throw new SyncException(ResponseCode.InvalidPath, "");
            }

            // A leftover temp file from an earlier attempt at the same target is removed, so the
            // writer starts from an empty file. If it cannot be deleted, the download is refused.
            if (fileSystem.File.Exists(tempFile))
            {
                try
                {
                    fileSystem.File.Delete(tempFile);
                }
                catch (Exception ex)
                {
                    throw new SyncException(ResponseCode.OperationFailed, ex.Message);
                }
            }

            // Dynamically adjusting write data chunk size
            int chnkSize = BASE_CHUNK_SIZE;

            long startPos = 0;
            long endPos = 0;
            
            // This list is built before the remote token is reassigned below, so the writer
            // listens to the remote replica's previous token as well as the local sync token.
            var cancellationTokens = new List<CancellationToken>()
            {
                Replica.SyncCancellationToken,
                pRemoteReplica.SyncCancellationToken
            };

            //When a token is cancelled, all the listening variables take that state. So, when we get a sync cancel
            //we can cancel the remote replica token, too. That will stop the remote gets
            pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

            // The writer fills tempFile at the given offsets in the background. Write calls only
            // queue data, so failures arrive later through the WriteFailed event.
            using (var asyncWriter = AsyncFileWriterFactory.Instance.GetReplicaWriterInstance(tempFile, pNode, cancellationTokens))
            {
                //Get a notification if a write failes early
                Exception writeFailedEx = null;
                // Captures the first reported reason, or the last if several are reported. It is
                // checked only after WaitForCompletion, so a failing write does not stop the
                // download loop early.
                EventHandler<AsyncWriteFailedEventArgs> writeFailedHandler = (object o, AsyncWriteFailedEventArgs e) => writeFailedEx = e.Reason;

                try
                {
                    //Hook up write failed event
                    asyncWriter.WriteFailed += writeFailedHandler;

                    //Download data in chunks
                    while(true)
                    {
                        // Moves the end one chunk forward, clamped to the node's size. For a
                        // 0-byte file, endPos stays 0, so one empty range is requested and written
                        // before the loop ends.
                        endPos = (endPos + chnkSize <= pNode.Size) ? (endPos + chnkSize) : pNode.Size;

                        byte[] reply;
                        using (var downloadMonitor = new DownloadDataMonitor(_syncId, endPos - startPos))
                        {
                            // The monitor is told how many bytes this chunk should carry and is
                            // disposed as soon as the chunk has arrived.
                            reply = pRemoteReplica.GetFile(pNode, startPos, endPos, endPos);
                        }
                        asyncWriter.Write(startPos, endPos, reply);

                        startPos = endPos;

                        // The size check comes before the cancellation check, so the last chunk is
                        // always queued even if cancellation was just requested.
                        if (endPos >= pNode.Size)
                        {
                            break;
                        }

                        // Cancellation is only seen between chunks. A partly written temp file is
                        // then handled by the IsCanceled branch below.
                        if (Replica.SyncCancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }

                    //Wait for the last of the async writes to finish
                    asyncWriter.WaitForCompletion();

                    //Get the thrown exception if the transfer cancelled or wrote failed
                    if (asyncWriter.IsCanceled)
                    {
                        //Delete the file; If the file has < endPos size, we'll send it again next sync
                        fileSystem.File.Delete(tempFile);
                        // Cancellation wins over a recorded write failure, so the temp file is
                        // removed and a Cancelled code is returned instead of the write error.
                        throw new SyncException(ResponseCode.Cancelled, "Add file cancelled");
                    }
                    else if (writeFailedEx != null)
                    {
                        log.Error("Writing during AddFile failed", writeFailedEx);
                        // Rethrows the writer's original exception so the caller sees the real IO
                        // cause.
                        throw writeFailedEx;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    //Not interested in failures anymore
                    asyncWriter.WriteFailed -= writeFailedHandler;
                }
            }

            // Scanning happens on the temp file before it replaces anything, so an infected
            // download never reaches the target path.
            var scanResult = pVirsuScann.Scan(tempFile, pNode.Path.Relative);
            if (scanResult == VirusScanResult.VirusFound)
            {
                throw new VirusException(scanResult);
            }

            // Compares the temp file against the remote node's expected hash. As a side effect,
            // the node's Hash is replaced with the hash just computed.
            if (!VerifyFileTransfer(tempFile, pNode))
            {
                throw new SyncException(ResponseCode.InvalidHash, "");
            }

            //Note: this operation might lead to a "System.IO.IOException: 'The file is being used by another process.'"
            //in case the file has been written too recently before this move/copy and the filesystem's indexer has locked the underlying file
            //see post sync virus scanning for more details
            try
            {
                // File.Copy with overwrite fails on a read-only target, so the flag is cleared
                // first. The exact original attributes are put back after the copy.
                if (fileSystem.File.Exists(pNode.Path.Absolute))
                {
                    bool pests = false;
                    FileAttributes currentAttributes = fileSystem.File.GetAttributes(pNode.Path.Absolute);
                    if ((currentAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    { // if it's readonly, allow to override, and then reappaly
                        pests = true;
                        fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes & ~FileAttributes.ReadOnly);
                    }
                    // Overwrites the existing target in place, then removes the temp file. A
                    // missing target is handled by the plain Move in the else branch.
                    fileSystem.File.Copy(tempFile, pNode.Path.Absolute, true);
                    fileSystem.File.Delete(tempFile);
                    if (pests)
                    {
                        fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes);
                    }
                }
                else
                {
                    fileSystem.File.Move(tempFile, pNode.Path.Absolute);
                }
            }
            catch (IOException ex)
            {
                // Some file-system filters report a blocked file as an IOException whose message
                // mentions a virus. That case is turned into a VirusException; all other IO errors
                // propagate as they are.
                if (ex.Message.ToLower().Contains("virus"))
                {
                    throw new VirusException(VirusScanResult.VirusFound);
                }
                else
                {
                    throw;
                }
            }

            //Update the node info on the replica
            //Note: calling ArchiveNew.UpdateNode(pNode) directly here would set the node's state on the archive to "New". When iterating over both archives 
            //both nodes will therefore appear as "New" which will evetually trigger a conflict (also on future iterations!) because the nodes are considered different
            //even though they are not
            var localNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(pNode.Path.Absolute)));
            // Builds the local node from the file now on disk, through the container's "node_info"
            // registration with the replica root and the file's info overridden. It then copies
            // the remote node's creation time, last-write time, hidden flag and read-only flag
            // onto it.
            UpdateNode(localNode, pNode);
        }

        /// <summary>
        /// Follows the same steps as AddFile for a file that already exists locally. Unlike
        /// AddFile, it reports a missing parent folder as HostFileNotFound, and file IO errors
        /// during the final copy or move propagate unchanged.
        /// </summary>
        public void UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, IFileNode pShortcutCandidate = null)
        {
            if (pShortcutCandidate != null)
            {
                if (ShortcutFileSync(pShortcutCandidate, pNode))
                {
                    return; // File exists locally, shortcut complete
                }
            }

            CreateTempDirectoryFolderIfNonExists();

            string tempFile = TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";

            // A missing target folder means the file to update is gone locally, hence
            // HostFileNotFound rather than InvalidPath.
            string server = System.IO.Path.GetDirectoryName(pNode.Path.Absolute);
            if (!fileSystem.Directory.Exists(server))
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "");
            }

            // Dynamically adjusting write data chunk size
            int chnkSize = BASE_CHUNK_SIZE;

            long startPos = 0;
            long endPos = 0;

            var cancellationTokens = new List<CancellationToken>()
            {
                Replica.SyncCancellationToken,
                pRemoteReplica.SyncCancellationToken
            };

            //When a token is cancelled, all the listening variables take that state. So, when we get a sync cancel
            //we can cancel the remote replica token, too. That will stop the remote gets
            pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

            using (var asyncWriter = AsyncFileWriterFactory.Instance.GetReplicaWriterInstance(tempFile, pNode, cancellationTokens))
            {
                //Get a notification if a write failes early
                Exception writeFailedEx = null;
                EventHandler<AsyncWriteFailedEventArgs> writeFailedHandler = (object o, AsyncWriteFailedEventArgs e) => writeFailedEx = e.Reason;

                try
                {
                    //Download data in chunks
                    while (true)
                    {
                        //Hook up write failed event
                        asyncWriter.WriteFailed += writeFailedHandler;

                        // Same chunk stepping as AddFile. The final chunk is clamped so the last
                        // range ends exactly at pNode.Size.
                        endPos = (endPos + chnkSize <= pNode.Size) ? (endPos + chnkSize) : pNode.Size;

                        byte[] reply;
                        using (var downloadMonitor = new DownloadDataMonitor(_syncId, endPos - startPos))
                        {
                            //Download the data from the remote replica
                            reply = pRemoteReplica.GetFile(pNode, startPos, endPos, endPos);
                        }

                        //Queue the data to be written to disk
                        asyncWriter.Write(startPos, endPos, reply);

                        startPos = endPos;

                        if (endPos >= pNode.Size)
                        {
                            break;
                        }

                        // Checked only after a chunk has been queued, so at most one chunk is
                        // requested after cancellation begins.
                        if (Replica.SyncCancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }

                    //Wait for the last of the async writes to finish
                    asyncWriter.WaitForCompletion();

                    //Get the thrown exception if the transfer cancelled or wrote failed
                    if (asyncWriter.IsCanceled)
                    {
                        //Delete the file; If the file currently has < endPos size, we'll send it again next sync
                        fileSystem.File.Delete(tempFile);
                        // The temp file is dropped, so a later sync starts this file from byte 0.
                        throw new SyncException(ResponseCode.Cancelled, "Update file canceled");
                    }
                    else if (writeFailedEx != null)
                    {
                        log.Error("Writing during UpdateFile failed", writeFailedEx);
                        throw writeFailedEx;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    //Not interested in failures anymore
                    asyncWriter.WriteFailed -= writeFailedHandler;
                }
            }

            var scanResult = pVirsuScann.Scan(tempFile, pNode.Path.Relative);
            if (scanResult == VirusScanResult.VirusFound)
            {
                throw new VirusException(scanResult);
            }

            if (!VerifyFileTransfer(tempFile, pNode))
            {
                throw new SyncException(ResponseCode.InvalidHash, "");
            }

            // Same read-only handling as AddFile: the flag is cleared for the overwrite and the
            // original attributes are restored afterwards.
            if (fileSystem.File.Exists(pNode.Path.Absolute))
            {
                bool pests = false;
                FileAttributes currentAttributes = fileSystem.File.GetAttributes(pNode.Path.Absolute);
                if ((currentAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                { // if it's readonly, allow to override, and then reappaly
                    pests = true;
                    fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes & ~FileAttributes.ReadOnly);
                }
                fileSystem.File.Copy(tempFile, pNode.Path.Absolute, true);
                fileSystem.File.Delete(tempFile);
                if (pests)
                {
                    fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes);
                }
            }
            else
            {
                fileSystem.File.Move(tempFile, pNode.Path.Absolute);
            }

            //Update the node info on the replica
            var localNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(pNode.Path.Absolute)));
            // Applies the remote node's timestamps and flags to a node rebuilt from the replaced
            // file on disk.
            UpdateNode(localNode, pNode);
        }

        /// <summary>
        /// Convenience overload that runs the rsync update with a newly constructed delta object.
        /// </summary>
        public void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann)
        {
            UpdateFileRsync(pNode, pRemoteReplica, pVirsuScann, new BraberiaFileDelta());
        }

        /// <summary>
        /// Rebuilds the target from the existing local file and the given delta, instead of
        /// downloading byte ranges. The result goes through the same temp file, scan, hash check
        /// and replace steps as the chunked methods.
        /// </summary>
        public void UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, IVirusScanningTask pVirsuScann, BraberiaFileDelta delta)
        {
            CreateTempDirectoryFolderIfNonExists();

            string tempFile = TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";

            // The parent folder is checked through the node's path object rather than by splitting
            // the absolute path string.
            if (!fileSystem.Directory.Exists(pNode.Path.Parent.Absolute))
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "");
            }
            
            if (fileSystem.File.Exists(tempFile))
            {
                fileSystem.File.Delete(tempFile);
            }

            Exception writeFailedEx = null;
            // Built from the file currently at the target path together with the delta. The stream
            // writer below copies this stream into the temp file, so the target must still exist
            // and be readable at this point.
            Stream changes = DornevioLibrsync.DornevioLibrsync.GetChangesFromPath(pNode.Path.Absolute, delta);

            var cancellationTokens = new List<CancellationToken>()
            {
                Replica.SyncCancellationToken,
                pRemoteReplica.SyncCancellationToken
            };

            //When a token is cancelled, all the listening variables take that state. So, when we get a sync cancel we can cancel the remote replica token, too. 
            //That will stop the remote gets
            pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

            // Unlike the chunked writers, this writer takes the whole change stream up front, so
            // one Write call drives the entire transfer.
            using (var asyncWriter = AsyncFileWriterFactory.Instance.GetStreamWriterInstance(tempFile, pNode, cancellationTokens, changes))
            {
                //Get a notification if a write failes early
                EventHandler<AsyncWriteFailedEventArgs> writeFailedHandler = (object o, AsyncWriteFailedEventArgs e) => writeFailedEx = e.Reason;

                try
                {
                    //Hook up write failed event
                    asyncWriter.WriteFailed += writeFailedHandler;

                    //Download data and write to disk
                    asyncWriter.Write();

                    //Wait for the last of the async writes to finish
                    asyncWriter.WaitForCompletion();

                    //Get the thrown exception if the transfer cancelled or wrote failed
                    if (asyncWriter.IsCanceled)
                    {
                        //Delete the file; we'll send it again next sync
                        fileSystem.File.Delete(tempFile);
                        throw new SyncException(ResponseCode.Cancelled, "Rsync file cancelled");
                    }
                    else if (writeFailedEx != null)
                    {
                        log.Error("Writing during RSync failed", writeFailedEx);
                        throw writeFailedEx;
                    }

                    // The change stream is disposed here only when the transfer finished without a
                    // cancel or a write failure.
                    if (changes != null)
                    {
                        changes.Dispose();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    //Not interested in failures anymore
                    asyncWriter.WriteFailed -= writeFailedHandler;
                }
            }

            // The rebuilt file is scanned and hash-checked exactly like a fully downloaded one.
            var scanResult = pVirsuScann.Scan(tempFile, pNode.Path.Relative);
            if (scanResult == VirusScanResult.VirusFound)
            {
                throw new VirusException(scanResult);
            }

            if (!VerifyFileTransfer(tempFile, pNode))
            {
                throw new SyncException(ResponseCode.InvalidHash, "");
            }

            //Note: this operation might lead to a "System.IO.IOException: 'The file is being used by another process.'"
            //in case the file has been written too recently before this move/copy and the filesystem's indexer has locked the underlying file 
            //see post sync virus scanning for more details
            try
            {
                if (fileSystem.File.Exists(pNode.Path.Absolute))
                {
                    bool pests = false;
                    FileAttributes currentAttributes = fileSystem.File.GetAttributes(pNode.Path.Absolute);
                    if ((currentAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    { // if it's readonly, allow to override, and then reappaly
                        pests = true;
                        fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes & ~FileAttributes.ReadOnly);
                    }
                    fileSystem.File.Copy(tempFile, pNode.Path.Absolute, true);
                    fileSystem.File.Delete(tempFile);
                    if (pests)
                    {
                        fileSystem.File.SetAttributes(pNode.Path.Absolute, currentAttributes);
                    }
                }
                else
                {
                    fileSystem.File.Move(tempFile, pNode.Path.Absolute);
                }
            }
            catch
            {
                throw;
            }

            //Update the node info on the replica
            //Note: calling ArchiveNew.UpdateNode(pNode) directly here would set the node's state on the archive to "Updated". When iterating over both archives 
            //the latter node appears to be a conflict even though it is not
            var localNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(pNode.Path.Absolute)));
            // Runs after the temp file has replaced the target, so the local node reflects the
            // rebuilt file before the remote metadata is applied.
            UpdateNode(localNode, pNode);
        }

        /// <summary>
        /// Lists the files directly inside the folder and drops reparse points, such as symbolic
        /// links. The rest become file nodes relative to a root built from the replica's root path.
        /// </summary>
        public System.Collections.Generic.List<IFileNode> GetFiles(IPath path) {
            string[] lFiles = fileSystem.Directory.GetFiles(path.Absolute);
            var lFilesInfo = new List<IFileInfo>();
            foreach(var file in lFiles)
            {
                IFileInfo info = fileSystem.FileInfo.FromFileName(file);
                if(!info.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    lFilesInfo.Add(info);
                }
            }
            return LocalDirectoryNode.GetFileNodes(new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), lFilesInfo.ToArray());
        }

        /// <summary>
        /// Directory counterpart of GetFiles. Reparse-point folders, such as junctions, are left
        /// out, so the sync does not follow them.
        /// </summary>
        public List<IDirectoryNode> GetDirectories(IPath path)
        {
            string[] lDirs = fileSystem.Directory.GetDirectories(path.Absolute);
            var lDirsInfo = new List<IDirectoryInfo>();
            foreach (var dir in lDirs)
            {
                IDirectoryInfo info = fileSystem.DirectoryInfo.FromDirectoryName(dir);
                if (!info.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    lDirsInfo.Add(info);
                }
            }
            return LocalDirectoryNode.GetDirectoryNodes(new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), lDirsInfo.ToArray());
        }

        /// <summary>
        /// Creates the folder if needed and then copies the remote node's hidden and read-only
        /// flags onto it. An existing folder is accepted and only gets the metadata.
        /// </summary>
        public void AddDirectory(IDirectoryNode pNode)
        {
            IDirectoryInfo dirInfo;

            try
            {
                // Called only for its exception. A DirectoryNotFoundException raised while
                // resolving the parent becomes HostFileNotFound.
                fileSystem.Directory.GetParent(pNode.Path.Absolute);
            }
            catch (DirectoryNotFoundException)
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "");
            }

            if (!fileSystem.Directory.Exists(pNode.Path.Absolute))
            {
                dirInfo = fileSystem.Directory.CreateDirectory(pNode.Path.Absolute);
            }
            else
            {
                dirInfo = fileSystem.DirectoryInfo.FromDirectoryName(pNode.Path.Absolute);
            }

            LocalDirectoryNode localDir = new LocalDirectoryNode(new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), dirInfo);
            UpdateNode(localDir, pNode);
        }

        /// <summary>
        /// Rebuilds a local node for pNode's path from disk and applies pNode's own metadata to it.
        /// Files are built through the container, and folders are built directly. A path that no
        /// longer exists on disk raises HostFileNotFound.
        /// </summary>
        public void UpdateNode(INodeInfo pNode)
        {
            // Get/Build INodeInfo item to update
            INodeInfo nodeToUpdate = null;
            if (pNode.Type == NodeType.File)
            {
                nodeToUpdate = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(pNode.Path.Absolute)));
            }
            else
            {
                nodeToUpdate = new LocalDirectoryNode(new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), new FileSystem().DirectoryInfo.FromDirectoryName(pNode.Path.Absolute));
            }

            if (nodeToUpdate == null || !NodeExists(pNode))
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "");
            }
            UpdateNode(nodeToUpdate, pNode);
        }

        /// <summary>
        /// Copies metadata from pRemoteNode onto pNode. Both timestamps are copied only for files;
        /// the hidden and read-only flags are copied for every node type. Both nodes are expected
        /// to be FileNode instances when the type is File.
        /// </summary>
        public void UpdateNode(INodeInfo pNode, INodeInfo pRemoteNode)
        {
            if (pNode.Type == NodeType.File)
            {
                (pNode as FileNode).CreationTimeUtc = (pRemoteNode as FileNode).CreationTimeUtc;
                (pNode as FileNode).LastWriteTimeUtc = (pRemoteNode as FileNode).LastWriteTimeUtc;
            }

            pNode.Hidden = pRemoteNode.Hidden;
            pNode.ReadOnly = pRemoteNode.ReadOnly;
        }

        /// <summary>
        /// Checks the node's path as a file or as a folder, according to its declared type. A
        /// folder at a file node's path therefore counts as missing.
        /// </summary>
        public bool NodeExists(INodeInfo pNode)
        {
            if (pNode.Type == NodeType.File)
            {
                return fileSystem.File.Exists(pNode.Path.Absolute);
            }

            return fileSystem.Directory.Exists(pNode.Path.Absolute);
        }

        /// <summary>
        /// True if the path exists as either a file or a folder.
        /// </summary>
        public bool NodeExists(IPath path)
        {
            return fileSystem.File.Exists(path.Absolute) || fileSystem.Directory.Exists(path.Absolute);
        }

        public bool RenamedNodeExists(INodeInfo pNode)
        {
            return (pNode.Type == NodeType.File) ? fileSystem.File.Exists(pNode.Path.Absolute) : fileSystem.Directory.Exists(pNode.Path.Absolute);
        }

        public bool RenamedNodeExists(IPath path)
        {
            return fileSystem.File.Exists(path.Absolute) || fileSystem.Directory.Exists(path.Absolute);
        }
        /// <summary>
        /// Checks for a folder before a file. The node is built with Replica.Root.Root rather than
        /// a new root. On a miss, node is null and the method returns false.
        /// </summary>
        public bool TryGetNode(IPath path, out INodeInfo node)
        {
            if (fileSystem.Directory.Exists(path.Absolute))
            {
                node = new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(path.Absolute));
                return true;
            }

            if (fileSystem.File.Exists(path.Absolute))
            {
                node = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), Replica.Root.Root), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(path.Absolute)));
                return true;
            }

            node = null;
            return false;
        }

        /// <summary>
        /// Sorts the requested paths into nodes that exist and paths that do not, and records
        /// NotFound for each missing one. Both outputs are new collections, even for an empty input
        /// list.
        /// </summary>
        public void GetNodes(List<IPath> pRelativePaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
        {
            foundNodes = new List<INodeInfo>();
            errorsOnNodePaths = new Dictionary<IPath, ResponseCode>();
            foreach(var path in pRelativePaths)
            {
                INodeInfo node;
                if (TryGetNode(path, out node))
                {
                    foundNodes.Add(node);
                }
                else
                {
                    errorsOnNodePaths.Add(path, ResponseCode.NotFound);
                }
            }
        }
        /// <summary>
        /// Lists files first and then folders, rechecking each entry. An entry that disappears
        /// between listing and checking is skipped. Reparse points are not filtered out here.
        /// </summary>
        public List<INodeInfo> GetChildNodes(IPath path)
        {
            var fms = new List<string>(fileSystem.Directory.GetFiles(path.Absolute));
            fms.AddRange(new List<string>(fileSystem.Directory.GetDirectories(path.Absolute)));

            var nodes = new List<INodeInfo>();
            foreach (var fm in fms)
            {
                if (fileSystem.Directory.Exists(fm))
                {
                    nodes.Add(new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(fm)));
                }
                else if (fileSystem.File.Exists(fm))
                {
                    var i = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), Replica.Root.Root), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(fm)));
                    nodes.Add(i);
                }
            }

            return nodes;
        }

        /// <summary>
        /// Returns a node only when the path is an existing file. A folder or a missing path raises
        /// HostFileNotFound.
        /// </summary>
        public IFileNode GetFileNode(IPath path)
        {
            if (fileSystem.File.Exists(path.Absolute))
            {
                return SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), Replica.Root.Root), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(path.Absolute)));
            }

            throw new SyncException(ResponseCode.HostFileNotFound, "");
        }

        /// <summary>
        /// Returns a node only when the path is an existing folder. Anything else raises
        /// HostFileNotFound.
        /// </summary>
        public IDirectoryNode GetDirectoryNode(IPath path)
        {
            if (fileSystem.Directory.Exists(path.Absolute))
            {
                return new LocalDirectoryNode(Replica.Root.Root, new FileSystem().DirectoryInfo.FromDirectoryName(path.Absolute));
            }

            throw new SyncException(ResponseCode.HostFileNotFound, "");
        }

        /// <summary>
        /// Removes a file or an empty folder. A path that is already missing returns silently, and
        /// the read-only flag is cleared first so the delete can succeed. SyncExceptions pass
        /// through, FileNotFoundException becomes HostFileNotFound, and any other error is logged
        /// and wrapped as Error.
        /// </summary>
        public void Delete(IPath path, NodeType pNodeType)
        {
            try
            {
                if (pNodeType == NodeType.File)
                {
                    if (!fileSystem.File.Exists(path.Absolute))
                    {
                        return;
                    }

                    var attrs = fileSystem.File.GetAttributes(path.Absolute);
                    if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileSystem.File.SetAttributes(path.Absolute, attrs & ~FileAttributes.ReadOnly);
                    }

                    fileSystem.File.Delete(path.Absolute);
                }
                else
                {
                    if (!fileSystem.Directory.Exists(path.Absolute))
                    {
                        return;
                    }

                    // With no path filter, any entry blocks the delete. With a filter, only
                    // entries it does not list as system ignores block it. A folder holding only
                    // ignored entries is deleted, together with those entries, by the recursive
                    // delete.
                    if ((Replica.PathFilter == null && fileSystem.Directory.EnumerateFileSystemEntries(path.Absolute).Any()) ||
                        fileSystem.Directory.EnumerateFileSystemEntries(path.Absolute).Any(s => !Replica.PathFilter.FilterBySystemIgnores(s)))
                    {
                        throw new SyncException(ResponseCode.FilterDirectoryNotEmpty, "The directory \"" + path.Relative + "\" to be deleted is not empty");
                    }
                    var attrs = fileSystem.File.GetAttributes(path.Absolute);
                    if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileSystem.File.SetAttributes(path.Absolute, attrs & ~FileAttributes.ReadOnly);
                    }
                    fileSystem.Directory.Delete(path.Absolute, true);
                }
            }
            catch (FileNotFoundException)
            {
                throw new SyncException(ResponseCode.HostFileNotFound, "");
            }
            catch (SyncException)
            {
                throw;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw new SyncException(ResponseCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// Creates the temp folder as a hidden directory when it is missing. Any failure is logged
        /// and raised as a SyncException with code Error and an empty message.
        /// </summary>
        private void CreateTempDirectoryFolderIfNonExists()
        {
            try
            {
                var absTempDir = GlobalPathFactory.GetRootless().CreateFromAbsolutePath("", TempDirectoryPath);
                if (!fileSystem.Directory.Exists(absTempDir.Absolute))
                {
                    fileSystem.Directory.CreateDirectory(absTempDir.Absolute).Attributes = FileAttributes.Directory | FileAttributes.Hidden;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to create temp directory: " + ex.Message);
                throw new SyncException(ResponseCode.Error, "");
            }
        }

        /// <summary>
        /// Computes the signature of the local file. The file is opened read-only and closed once
        /// the signature has been returned.
        /// </summary>
        public BraberiaFileSignature GetFileSignature(IPath path)
        {
            using (FileStream sumStream = new FileStream(path.Absolute, FileMode.Open, FileAccess.Read))
            {
                return DornevioLibrsync.DornevioLibrsync.ComputeSignature(sumStream);
            }
        }

        /// <summary>
        /// Computes the delta of the local file against a signature supplied by the other side. The
        /// file is opened read-only and closed once the delta has been returned.
        /// </summary>
        public BraberiaFileDelta GetFileDelta(IPath path, BraberiaFileSignature signature)
        {
            using (FileStream sumStream = new FileStream(path.Absolute, FileMode.Open, FileAccess.Read))
            {
                return DornevioLibrsync.DornevioLibrsync.ComputeDelta(signature, sumStream);
            }
        }

        /// <summary>
        /// Tries to satisfy a download by copying a local file whose hash equals the target node's
        /// hash. It returns true only after the copy and the metadata update. A missing or
        /// unreadable candidate, a hash mismatch or any error returns false, so the caller falls
        /// back to downloading.
        /// </summary>
        public bool ShortcutFileSync(IFileNode pShortcutCandidateNode, IFileNode pTargetNode)
        {
            try
            {
                if (!fileSystem.File.Exists(pShortcutCandidateNode.Path.Absolute))
                {
                    throw new SyncException(ResponseCode.HostFileNotFound, "");
                }

                // Both hashes are trimmed before comparing, so surrounding whitespace in the
                // stored hash does not cause a mismatch.
                if (HashCalculator.CalculateHashForFile(pShortcutCandidateNode.Path.Absolute).Trim() == pTargetNode.Hash.Trim())
                {
                    fileSystem.File.Copy(pShortcutCandidateNode.Path.Absolute, pTargetNode.Path.Absolute, true);
                
                    var localNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new DependencyOverride(typeof(IRootNode), new LocalRootNode(fileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new DependencyOverride(typeof(IFileInfo), fileSystem.FileInfo.FromFileName(pTargetNode.Path.Absolute)));
                    UpdateNode(localNode, pTargetNode);

                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Warn("An error occurred trying to shortcut \"" + pTargetNode.Path.Relative + "\" - source file is probably locked. Shortcut not possible, proceeding with regular approach --> " + ex.Message);
                return false; // Note: if this fails then simply do the copy operation normally. No big deal.
            }
        }

        /// <summary>
        /// Currently the hash check is the only verification step.
        /// </summary>
        private bool VerifyFileTransfer(string pTargetFullPath, IFileNode pSourceNode)
        {
            if (!VerifyFileHash(pTargetFullPath, pSourceNode))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A node with no hash is accepted without computing one. Otherwise, the node's Hash is
        /// overwritten with the computed value, whether or not it matched.
        /// </summary>
        private bool VerifyFileHash(string pTargetFullPath, IFileNode pSourceNode)
        {
            if (string.IsNullOrWhiteSpace(pSourceNode.Hash))
            {
                return true; //Disregard if no hash is present.
            }

            var hash = HashCalculator.CalculateHashForFile(pTargetFullPath);
            var valid = hash.Trim() == pSourceNode.Hash.Trim();
            pSourceNode.Hash = hash;

            return valid;
        }

        /// <summary>
        /// Runs the hash calculation through the shared locker's executor for this absolute path.
        /// maySave takes the executor's IsExecutor flag after the calculation has finished.
        /// </summary>
        public string CalculateFileHash(IFileNode pSourceNode, out bool maySave)
        {
            var executor = OperationLocker<string, string, HashCalculator>.Instance.GetExecutor(pSourceNode.Path.Absolute);
            string hash = executor.Execute(() => HashCalculator.CalculateHashForFile(pSourceNode.Path.Absolute));
            maySave = executor.IsExecutor;
            return hash;
        }

        /// <summary>
        /// Stores the id used by every later DownloadDataMonitor created by this instance.
        /// </summary>
        public void SetSyncId(IIdentifiable uniqueId)
        {
            _syncId = uniqueId.UniqueId;
        }

        /// <summary>
        /// Returns at once if the parent folder exists. Otherwise it walks the parent's path
        /// relative to the replica root, creating each missing level. For root/a/b/f.txt where
        /// root/a exists, "a" followed by the separator is skipped, and "a" and "b" joined by the
        /// separator is created and passed to the callback.
        /// </summary>
        public void CreateParentsForNode(IPath path, Action<IDirectoryNode, string> directoryCreatedAction = null)
        {
            if (fileSystem.Directory.Exists(path.Parent.Absolute))
            {
                return;
            }

            // Splitting on both '/' and '\' with empty entries removed means mixed or doubled
            // separators still yield one entry per folder level.
            var parentRelativePathAsFolders = PathHelper.GetRelativePath(Replica.Root.Path.Absolute ,path.Parent.Absolute).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var subDirRelPath = "";
            for (var i = 0; i < parentRelativePathAsFolders.Count; i++)
            {
                // The relative path grows one level per pass and always ends with the platform
                // separator. Each level is therefore built on the levels before it.
                subDirRelPath += string.Format("{0}{1}", parentRelativePathAsFolders[i], System.IO.Path.DirectorySeparatorChar);
                try
                {
                    IDirectoryNode dirNode = new SyncDirectoryNode(Replica.Root.Root, subDirRelPath);

                    if (fileSystem.Directory.Exists(dirNode.Path.Absolute))
                    {
                        continue;
                    }
                    // Only levels missing on disk are created, so the callback runs only for
                    // folders this call actually made.
                    AddDirectory(dirNode);

                    //This will add an entry to relevant archives if set, only when the parent actually gets created
                    if (directoryCreatedAction != null)
                    {
                        directoryCreatedAction(dirNode, subDirRelPath);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Creating parent folders for " + path.Relative + " failed", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates missing parent levels using a known folder as the anchor. Unlike the other
        /// overload, it skips the early exit for an existing parent. The parent path must start
        /// with the anchor's absolute path, or Substring cannot cut it.
        /// </summary>
        public void CreateParentsForNode(IPath path, IDirectoryNode pParentStartingPoint, Action<IDirectoryNode, string> directoryCreatedAction = null)
        {
            // Takes the part of the parent path after the anchor. For anchor root/a and parent
            // root/a/b/c, this gives "b" and "c" joined by the separator. It is then rejoined to
            // the anchor as an absolute path.
            var subPath = path.Parent.Absolute.Substring(pParentStartingPoint.Path.Absolute.Length).TrimStart(new char[] { System.IO.Path.DirectorySeparatorChar });
            var targetFolderAbsPath = string.Format("{0}{1}{2}", pParentStartingPoint.Path.Absolute, (char)System.IO.Path.DirectorySeparatorChar, subPath);
            // The walk still runs from the replica root, so for the example above "a", "a/b" and
            // "a/b/c" are checked in order. Existing levels, including the anchor, are skipped.
            var parentRelativePathAsFolders = PathHelper.GetRelativePath(Replica.Root.Path.Absolute, targetFolderAbsPath).Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var subDirRelPath = "";
            for (var i = 0; i < parentRelativePathAsFolders.Count; i++)
            {
                subDirRelPath += string.Format("{0}{1}", parentRelativePathAsFolders[i], System.IO.Path.DirectorySeparatorChar);
                try
                {
                    IDirectoryNode dirNode = new SyncDirectoryNode(Replica.Root.Root, subDirRelPath);

                    if (fileSystem.Directory.Exists(dirNode.Path.Absolute))
                    {
                        continue;
                    }
                    AddDirectory(dirNode);

                    //This will add an entry to relevant archives if set, only when the parent actually gets created
                    if (directoryCreatedAction != null)
                    {
                        directoryCreatedAction(dirNode, subDirRelPath);
                    }
                    // Logged only for levels that were actually created, so skipped levels leave
                    // no entry.
                    log?.Info("CreateParentsForNode created folder [" + dirNode.Path.Relative + "] for vault [" + Replica.WorkspaceName + "]");
                }
                catch (Exception ex)
                {
                    log.Error("Creating parent folders for " + path.Relative + " failed", ex);
                    throw;
                }
            }
        }
    }
}
