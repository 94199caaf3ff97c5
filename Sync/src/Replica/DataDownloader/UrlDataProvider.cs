/*
 * Downloads a file node over HTTP from the URL the remote replica supplies, resuming at a byte
 * offset, and streams the response body to a temp path through an asynchronous stream writer. If
 * the first attempt throws with a message containing "File sizes mismatch", the temp file is
 * deleted and the whole file is downloaded once more from offset 0; a second mismatch or any other
 * exception propagates to the caller. Writer failures and cancellation are captured through
 * WriteFailed and checked only after the writer completes.
 */
using IO;
using Logging;
using Messaging.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Abstractions;
using Sync.Utilities;
using Messaging;

namespace Sync.Replica.DataDownloader
{
    public class UrlDataProvider
    {
        private readonly ILog _log = LogManager.GetClassLogger(typeof(UrlDataProvider));
        public async Task WriteData(IAsyncFileWriterFactory asyncFileWriterFactory, ILocalReplica replica, IRemoteReplica pRemoteReplica, IFileNode pNode, string tempPath, long offset, List<CancellationToken> cancellationTokens)
        {
            string uri = pRemoteReplica.GetDownloadUrl(pNode);
            if (string.IsNullOrEmpty(uri))
            {
                throw new Exception($"Unable to fetch download url for {pNode.Path.Relative}");
            }

            int retry = 0;
            try
            {
                await DownloadFileWithResume(asyncFileWriterFactory, pNode, uri, tempPath, offset, cancellationTokens, replica);
            }
            catch (Exception e) when (e.Message.Contains("File sizes mismatch"))
            {
                // Only this message leads to the single restart below; the retry call sits outside
                // the try, so its failures are not caught here.
                retry = 1;
            }
            switch (retry)
            {
                case 1:
                    {
                        _log.Info($"File sizes mismatch for {pNode.Path.Relative}. Re-downloading file.");
                        // The partial file is removed so the restart at offset 0 begins with
                        // nothing at tempPath.
                        new FileSystem().File.Delete(tempPath);
                        await DownloadFileWithResume(asyncFileWriterFactory, pNode, uri, tempPath, 0, cancellationTokens, replica);
                    }
                    break;
            }
        }

        private async Task DownloadFileWithResume(IAsyncFileWriterFactory asyncFileWriterFactory, IFileNode pNode, string url, string tempPath, long offset, List<CancellationToken> cancellationTokens, ILocalReplica replica)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // A non-zero offset adds a Range header such as bytes=5000-, so the server sends only
            // the remainder; offset 0 requests the whole resource.
            if (offset != 0)
            {
                request.AddRange(offset);
            }

            // GetResponse blocks the calling thread and throws WebException for error status
            // codes, so HTTP failures reach WriteData as exceptions.
            using (var response = (HttpWebResponse)request.GetResponse())
            {

                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream == null)
                    {
                        _log.Error($"Unable to download file {pNode.Path.Relative}");
                        throw new Exception($"Unable to download file {pNode.Path.Relative}");
                    }

                    // The nested usings dispose the writer before the response stream it reads
                    // from, and that stream before the response.
                    using (var asyncWriter = asyncFileWriterFactory.GetStreamWriterInstance(replica.WorkspaceName, tempPath, pNode, cancellationTokens, responseStream))
                    {
                        Exception writeFailedEx = null;

                        EventHandler<AsyncWriteFailedEventArgs> handler = (o, e) => { writeFailedEx = e.Reason; };
                        try
                        {
                            asyncWriter.WriteFailed += handler;

                            // The call is not awaited; progress, cancellation and failures are
                            // observed through WaitForCompletion and the WriteFailed handler.
                            asyncWriter.Write(offset);

                            await asyncWriter.WaitForCompletion();
                            if (asyncWriter.IsCanceled)
                                throw new SyncException(ResponseCode.CANCEL, $"Add file cancelled");
                            if (writeFailedEx != null)
                            {
                                _log.Error("Writing during AddFile failed", writeFailedEx);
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
    }
}
