using DataDownloader = Sync.Replica.DataDownloader;

namespace Sync.Replica
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Archive;
    using IO;
    using IO.Path;
    using global::Messaging;
    using global::Messaging.Enum;
    using Messaging.Enum;
    using Node;
    using Unity;
    using Unity.Resolution;
    using Utilities;

    /// <summary>
    /// Downloads a new or changed file into a temp file, verifies it, and only then moves it into
    /// place. The existing file stays intact until the download succeeds.
    /// </summary>
    internal class UpdateFileAction : BaseFileAction
    {
        public UpdateFileAction(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public async Task Execute(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
        {
            CreateTempDirectoryFolderIfNonExists();

            // The temp name comes from a hash of the absolute target path. A later attempt for the
            // same file therefore finds the same temp file and can resume it.
            string tempPath = Replica.TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";
            long startByte = 0;

            // Parent folders of the target are created up front so that the final move or copy
            // cannot fail on a missing folder.
            FileSystem.Directory.CreateDirectory(pNode.Path.Parent.Absolute);

            if (FileSystem.File.Exists(tempPath))
            {
                long tempFileSize = FileSystem.FileInfo.FromFileName(tempPath).Length;
                // The creation time is passed to the remote side, but the FileResumeAllowed shown
                // here ignores it.
                DateTime creationTime = FileSystem.File.GetCreationTimeUtc(tempPath);
                string tempFileHash = CalculateFileHashForFileRange(tempPath, tempFileSize);

                if (pRemoteReplica.FileResumeAllowed(pNode, tempFileHash, tempFileSize, creationTime))
                {
                    //resume file creation
                    startByte = tempFileSize;
                }
                else
                {
                    //the existing temp file is used by somebody else or the hashes don't match, delete the file.
                    try
                    {
                        FileSystem.File.Delete(tempPath);
                    }
                    catch (Exception ex)
                    {
                        throw new SyncException(ResponseCode.TEMP_FILE_NOT_DELETABLE, ex.Message);
                    }
                }
            }

            // The tokens are captured before the remote token is replaced below, so both the
            // original remote token and the local one are honoured.
            var tokens = new List<CancellationToken>
            {
                Replica.SyncCancellationToken,
                pRemoteReplica.SyncCancellationToken
            };

            // From here on, the remote replica is cancelled through the local replica's token.
            pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

            switch (transferType)
            {
                case TransferType.Binary:
                    // startByte is 0 for a fresh download, or the existing temp length when
                    // resuming.
                    await new DataDownloader.BinaryDataProvider().WriteData(AsyncFileWriterFactory, Replica, pRemoteReplica,
                        pNode, tempPath, startByte, tokens);
                    break;
                case TransferType.Uri:
                    await new DataDownloader.UrlDataProvider().WriteData(AsyncFileWriterFactory, Replica, pRemoteReplica,
                        pNode, tempPath, startByte, tokens);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(transferType), $"Unknown transferType {transferType}");
            }

            // A temp file that fails verification is deleted so that the next attempt starts from
            // scratch and does not resume damaged data.
            if (!VerifyFileTransfer(tempPath, pNode))
            {
                //delete the temp file, the transfer may be damaged, if the client sends the file again, SQL error is generated
                try
                {
                    FileSystem.File.Delete(tempPath);
                }
                catch (Exception ex)
                {
                    throw new SyncException(ResponseCode.TEMP_FILE_NOT_DELETABLE, ex.Message);
                }

                // This throws even when the delete succeeded, so a failed transfer never replaces
                // the target.
                throw new SyncException(ResponseCode.FILE_TRANSFER_VERIFICATION_FAILED, "");
            }

            //copy file from temp folder to final destination -> this will overwrite the old file
            //this is done to keep the old file until the transfer is complete
            if (FileSystem.File.Exists(pNode.Path.Absolute))
            {
                //remove read-only bit if it is set
                FileAttributes originalAttributes = FileSystem.File.GetAttributes(pNode.Path.Absolute);

                if ((originalAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Copy with overwrite fails on a read-only target, so the read-only bit is
                    // cleared first. It is not restored here.
                    FileSystem.File.SetAttributes(pNode.Path.Absolute, originalAttributes & ~FileAttributes.ReadOnly);
                }

                //file transfer succesful, copy the file from temp dir to the watch_folder
                FileSystem.File.Copy(tempPath, pNode.Path.Absolute, true);

                //after succesful copy the file must be deleted from the temp folder
                FileSystem.File.Delete(tempPath);
            }
            else //if the file does not exist in the destination folder, move the file -> much faster then copy
            {
                // Move cannot overwrite an existing file, which is why it is used only when the
                // target is absent.
                FileSystem.File.Move(tempPath, pNode.Path.Absolute);
            }

            //create file node because old one may contain different hash (file changes after add -> guaranteed change ovveride)
            ILocalFileNode fileNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                new ResolverOverride[]
                {
                    new DependencyOverride(typeof (IRootNode), new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))),
                    new DependencyOverride(typeof (System.IO.Abstractions.IFileInfo), FileSystem.FileInfo.FromFileName(pNode.Path.Absolute))
                });

            // Only the creation and last-write times are copied from the remote node onto the
            // fresh local node.
            UpdateNode(fileNode, pNode);
        }
    }
}
