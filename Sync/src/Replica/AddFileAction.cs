/*
 * Writes a file received from a remote replica into the local replica. Empty files are simply
 * created. Other files are downloaded into a temp file named from the target path. The download
 * resumes from that file's length when the remote agrees, is verified against the source hash, and
 * is then moved or copied onto the target. Afterwards a local file node is resolved from the
 * container and given the remote node's timestamps through UpdateNode.
 */
using System;
using System.Threading;
using Ignores;
using IO;
using Logging;
using Messaging;
using Messaging.Enum;
using Sync.Messaging.Enum;
using Sync.Node;
using Sync.Utilities;
using System.IO;
using System.Threading.Tasks;
using System.IO.Abstractions;
using System.Collections.Generic;
using Unity;

namespace Sync.Replica
{
    internal class AddFileAction : BaseFileAction
    {

        public AddFileAction(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory) { }

        public async Task Execute(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
        {
            //The Folder might be new, we therefore need to create all missing subdirectroys
            FileSystem.Directory.CreateDirectory(pNode.Path.Parent.Absolute);


            // A zero-size file needs no transfer: creating it and disposing the stream at once
            // leaves an empty file, truncating any existing one.
            if (pNode.Size == 0)
            {
                using (File.Create(pNode.Path.Absolute)) { }
            }
            else
            {
                await TransferData(pNode, pRemoteReplica, transferType);
            }
            // Resolves the local node registered as "node_info", overriding its root and file info
            // so it describes the file just written.
            var node = global::Sync.Utilities.SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new Unity.Resolution.DependencyOverride(typeof(IRootNode), new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))), new Unity.Resolution.DependencyOverride(typeof(IFileInfo), FileSystem.FileInfo.FromFileName(pNode.Path.Absolute)));
            UpdateNode(node, pNode);
        }

        /// <summary>
        /// Downloads into a temp file, verifies it, then puts it in place; it throws SyncException
        /// on IO or verify failure, and VirusException when the IO error mentions a virus.
        /// </summary>
        private async Task TransferData(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
        {
            
                CreateTempDirectoryFolderIfNonExists();

                // The temp name depends only on the target's absolute path, so a later attempt for
                // the same file finds the same partial file; no separator is inserted after
                // TempDirectoryPath.
                var tempPath = this.Replica.TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";
                long offset = 0;

                // A leftover partial file is hashed up to its current length, and the remote
                // replica decides from hash, length and creation time whether to continue; for
                // example, a 4,000,000-byte partial file makes the download start at offset
                // 4,000,000.
                if (FileSystem.File.Exists(tempPath))
                {
                    long endByte = FileSystem.FileInfo.FromFileName(tempPath).Length;
                    var fileCreationTimeUtc = FileSystem.File.GetCreationTimeUtc(tempPath);
                    var hash = CalculateFileHashForFileRange(tempPath, endByte);
                    if (pRemoteReplica.FileResumeAllowed(pNode, hash, endByte, fileCreationTimeUtc))
                    {
                        offset = endByte;
                    }
                    else
                    {
                        // When resume is refused, the partial file is discarded so the download
                        // starts from offset 0; a failed delete becomes FileIOError.
                        try
                        {
                            FileSystem.File.Delete(tempPath);
                        }
                        catch (Exception ex)
                        {
                            throw new SyncException(ResponseCode.FileIOError, ex.Message);
                        }
                    }
                }

                // The list captures the remote replica's own token before it is replaced below, so
                // both replicas' original tokens still reach the downloader.
                var cancellationTokens = new System.Collections.Generic.List<CancellationToken>
                {
                    Replica.SyncCancellationToken,
                    pRemoteReplica.SyncCancellationToken
                };

                // From here on, the remote replica observes the local replica's cancellation
                // token.
                pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

                // Binary and Uri transfers use different providers but write the same temp file
                // from the same offset; any other transfer type throws.
                switch (transferType)
                {
                    case TransferType.Binary:
                        await new DataDownloader.BinaryDataProvider().WriteData(this.AsyncFileWriterFactory, this.Replica, pRemoteReplica, pNode, tempPath, offset, cancellationTokens);
                        break;
                    case TransferType.Uri:
                        await new DataDownloader.UrlDataProvider().WriteData(this.AsyncFileWriterFactory, this.Replica, pRemoteReplica, pNode, tempPath, offset, cancellationTokens);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(transferType), $"Unknown {nameof(transferType)} {transferType}");
                }

                // On a hash mismatch the temp file is deleted, so the next attempt cannot resume
                // from bad data, and VerifyFail is reported.
                if (!VerifyFileTransfer(tempPath, pNode))
                {
                    try
                    {
                        FileSystem.File.Delete(tempPath);
                    }
                    catch (Exception ex)
                    {
                        throw new SyncException(ResponseCode.FileIOError, ex.Message);
                    }

                    throw new SyncException(ResponseCode.VerifyFail, "");
                }


                try
                {

                    // An existing target is overwritten by copy, with its read-only flag cleared
                    // first and the original attributes restored afterwards; a new target is
                    // simply moved from the temp path.
                    if (FileSystem.File.Exists(pNode.Path.Absolute))
                    {
                        bool wasReadable = false;
                        var attributes = FileSystem.File.GetAttributes(pNode.Path.Absolute);
                        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            wasReadable = true;
                            FileSystem.File.SetAttributes(pNode.Path.Absolute, attributes & ~FileAttributes.ReadOnly);
                        }

                        FileSystem.File.Copy(tempPath, pNode.Path.Absolute, true);
                        FileSystem.File.Delete(tempPath);

                        if (wasReadable)
                        {
                            FileSystem.File.SetAttributes(pNode.Path.Absolute, attributes);
                        }
                    }
                    else
                    {
                        FileSystem.File.Move(tempPath, pNode.Path.Absolute);
                    }
                }
                catch (IOException ex)
                {
                    // IOException messages containing "virus" in any case become VirusException;
                    // every other IOException is rethrown unchanged.
                    if (ex.Message.ToLower().Contains("virus"))
                    {
                        throw new VirusException(VirusScanResult.VirusDetected);
                    }

                    throw;
                }
            

            
        }
    }



}
