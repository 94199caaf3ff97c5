/*
 * Applies a delta to a local file. Changes produced from the current file and the delta are
 * streamed by an async writer into a temp file, which is verified and then copied or moved over
 * the target. Any leftover temp file is deleted first, so the write always starts at byte 0.
 * Cancellation, or a failure reported through the writer's WriteFailed event, ends the call with
 * an exception. On success, a fresh node is built from the file on disk and passed with the
 * incoming node to UpdateNode.
 */
namespace Sync.Replica
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Abstractions;
    using System.Threading;
    using System.Threading.Tasks;
    using DeltaSync.DornevioFile;
    using IO;
    using global::Messaging;
    using global::Messaging.Enum;
    using Node;
    using Unity;
    using Unity.Resolution;
    using Utilities;

    public class UpdateFileRsync : BaseFileAction
    {
        public UpdateFileRsync(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public async Task Execute(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delta)
        {
            CreateTempDirectoryFolderIfNonExists();

            string tempPath = Replica.TempDirectoryPath + MD5.Generate(pNode.Path.Absolute) + ".sync";

            // The parent directory is not created here, so a missing one fails with IO_ERROR
            // before any temp file is touched.
            if (!FileSystem.Directory.Exists(pNode.Path.Parent.Absolute))
            {
                throw new SyncException(ResponseCode.IO_ERROR, "");
            }

            // A stale temp file is removed rather than resumed because the writer starts at offset
            // 0. A failed delete surfaces as TEMP_FILE_NOT_DELETABLE.
            if (FileSystem.File.Exists(tempPath))
            {
                try
                {
                    FileSystem.File.Delete(tempPath);
                }
                catch (Exception ex)
                {
                    throw new SyncException(ResponseCode.TEMP_FILE_NOT_DELETABLE, ex.Message);
                }
            }

            Exception writeFailedEx = null;

            Stream stream = DeltaSync.DeltaSync.GetChangesFromPath(pNode.Path.Absolute, delta);

            // Both tokens are captured before the remote token is overwritten on the next line, so
            // the writer still watches the remote replica's original token as well as the local
            // one.
            var tokens = new List<CancellationToken>
            {
                Replica.SyncCancellationToken,
                pRemoteReplica.SyncCancellationToken
            };

            pRemoteReplica.SyncCancellationToken = Replica.SyncCancellationToken;

            using (var asyncWriter = AsyncFileWriterFactory.GetStreamWriterInstance(Replica.WorkspaceName, tempPath, pNode, tokens, stream))
            {
                // The handler only records the reason. It is checked after WaitForCompletion so
                // the failure is raised on this call's path; the finally block detaches it.
                EventHandler<AsyncWriteFailedEventArgs> handler = (o, e) => { writeFailedEx = e.Reason; };

                try
                {
                    asyncWriter.WriteFailed += handler;
                    // Writing starts at offset 0, and the await returns once the writer finishes,
                    // is cancelled or fails.
                    asyncWriter.Write(0);
                    await asyncWriter.WaitForCompletion();

                    if (asyncWriter.IsCanceled)
                    {
                        // A cancelled write leaves a partial temp file, so that file is deleted
                        // before RSYNC_CANCELLED is thrown.
                        FileSystem.File.Delete(tempPath);
                        throw new SyncException(ResponseCode.RSYNC_CANCELLED, "Rsync file cancelled");
                    }

                    if (writeFailedEx != null)
                    {
                        Log.Error("Writing during RSync failed", writeFailedEx);

                        throw writeFailedEx; //don't always assume it's a sqlite exception
                    }
                }
                finally
                {
                    asyncWriter.WriteFailed -= handler;
                }
            }

            // On this path the temp file stays in place; a later call for the same target removes
            // it at the start.
            if (!VerifyFileTransfer(tempPath, pNode))
            {
                throw new SyncException(ResponseCode.FILE_TRANSFER_VERIFICATION_FAILED, "");
            }

            //copy file from temp folder to final destination -> this will overwrite the old file
            //this is done to keep the old file until the transfer is complete
            if (FileSystem.File.Exists(pNode.Path.Absolute))
            {
                bool originalWasReadOnly = false;

                //remove read-only bit if it is set
                FileAttributes originalAttributes = FileSystem.File.GetAttributes(pNode.Path.Absolute);

                // The read-only flag is cleared so the overwrite can succeed, and the full
                // original attributes are restored after the copy. For example, ReadOnly|Archive
                // is lowered to Archive for the copy and then set back to ReadOnly|Archive.
                if ((originalAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    originalWasReadOnly = true;
                    FileSystem.File.SetAttributes(pNode.Path.Absolute, originalAttributes & ~FileAttributes.ReadOnly);
                }

                FileSystem.File.Copy(tempPath, pNode.Path.Absolute, true);
                // The temp file is deleted only after the overwrite succeeds, so a failed copy
                // leaves both files on disk.
                FileSystem.File.Delete(tempPath);

                //if the read-only bit was set re-apply the same bit
                if (originalWasReadOnly)
                {
                    FileSystem.File.SetAttributes(pNode.Path.Absolute, originalAttributes);
                }
            }
            else
            {
                // With no existing target, the temp file is moved into place and there are no
                // attributes to restore.
                FileSystem.File.Move(tempPath, pNode.Path.Absolute);
            }

            //create file node because old one may contain different hash (file changes after add -> guaranteed change ovveride)
            ILocalFileNode fileNode = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info",
                new ResolverOverride[]
            {
                new DependencyOverride(typeof (IRootNode),
                    new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute))),
                new DependencyOverride(typeof (IFileInfo), FileSystem.FileInfo.FromFileName(pNode.Path.Absolute))
            });

            UpdateNode(fileNode, pNode);
        }
    }
}
