/*
 * Wraps a file download in a monitor sized to its byte range and keyed by sync ID, and forwards
 * download or upload progress to the shared progress delegator, tagged by direction.
 */
using System;
using System.Threading.Tasks;
using IO;
using SyncLib.Client.Replica;

namespace SyncLib.Client.Syncing
{
    public class ProgressProvider : IProgressProvider
    {
        /// <summary>
        /// The monitor is disposed when the download finishes.
        /// </summary>
        public async Task<byte[]> GetDownloadMonitoredFile(GetFileDelegate getFileDelegate, IFileNode node, Guid syncID, long startByte, long endByte, long processedBytes)
        {
            // The monitored size is the byte range, e.g. bytes 100 to 400 count as 300.
            using (new DownloadDataMonitor(syncID, endByte - startByte))
            {
                // The monitor is disposed only after the awaited download completes or throws, so
                // it covers the whole transfer.
                return await getFileDelegate(node, startByte, endByte, processedBytes);
            }
        }

        /// <summary>
        /// Both progress methods ignore workspaceName; only the direction, relative path and
        /// processed byte count reach the handler.
        /// </summary>
        public void SendDownloadProgressToHandler(string workspaceName, string relativePath, long processedData)
		{
            SyncProgressDelegator.Instance.SendProgressToHandler(SyncDataDirection.Download, relativePath, processedData);
        }

        public void SendUploadProgressToHandler(string workspaceName, string relativePath, long processedData)
		{
            SyncProgressDelegator.Instance.SendProgressToHandler(SyncDataDirection.Upload, relativePath, processedData);
        }
    }
}
