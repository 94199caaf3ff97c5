/*
 * Copies a file node's contents from a remote replica into a temp path in chunks of at most
 * BaseChunkSize bytes, starting at a given offset, by passing each fetched chunk to an
 * asynchronous writer from the factory. Failures the writer reports through WriteFailed are
 * captured and rethrown only after every queued write has completed, and a cancelled writer
 * surfaces as a SyncException with CANCEL.
 */
using IO;
using Logging;
using Messaging.Enum;
using System;
using System.Collections.Generic;
using Messaging;
using Sync.Utilities;
using System.Threading.Tasks;
using System.Threading;

namespace Sync.Replica.DataDownloader
{
    public class BinaryDataProvider
    {
        private readonly ILog _log = LogManager.GetClassLogger(typeof(BinaryDataProvider));
        private const int BaseChunkSize = 10000000;

        public async Task WriteData(IAsyncFileWriterFactory asyncFileWriterFactory, ILocalReplica replica, IRemoteReplica pRemoteReplica, IFileNode pNode, string tempPath, long offset, List<CancellationToken> cancelationTokens)
        {          
            
            // The first chunk runs from the caller's offset, so a partly written temp file is
            // continued rather than restarted.
            long end = offset;
           

            using (var asyncWriter = asyncFileWriterFactory.GetReplicaWriterInstance(replica.WorkspaceName, tempPath, pNode, cancelationTokens))
            {
                Exception writeFailedEx = null;

                EventHandler<AsyncWriteFailedEventArgs> handler = (o, e) => { writeFailedEx = e.Reason; };
                try
                {
                    asyncWriter.WriteFailed += handler;
                    do
                    {
                        // Clamps the chunk end to the file size: with offset 0 and Size 25,000,000
                        // the requested ranges end at 10,000,000, 20,000,000 and 25,000,000.
                        end = ((end + BaseChunkSize) <= pNode.Size) ? (end + BaseChunkSize) : pNode.Size;

                        
                        var data = await pRemoteReplica.GetFile(pNode, offset, end, end);
                        await asyncWriter.Write(offset, end, data);      

                        offset = end;

                        // The loop leaves here after the last chunk; the sync token only stops it
                        // early, and then no exception follows unless the writer itself reports
                        // cancellation.
                        if (end >= pNode.Size)
                            break;
                    } while (!replica.SyncCancellationToken.IsCancellationRequested);

                    // Waiting first makes sure failures from chunks still being written are
                    // recorded before the checks below.
                    await asyncWriter.WaitForCompletion();
                    if (asyncWriter.IsCanceled)
                        throw new SyncException(ResponseCode.CANCEL, $"Add file cancelled");
                    if (writeFailedEx != null)
                    {
                        _log.Error($"Writing during AddFile for file {pNode.Path.Absolute} at temp path {tempPath} with offset {offset} failed", writeFailedEx);
                        throw writeFailedEx;
                    }
                }
                finally
                {
                    asyncWriter.WriteFailed -= handler;
                }
            }
        }
    
    }
}
