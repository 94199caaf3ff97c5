using System;
using System.Threading.Tasks;
using IO;

namespace SyncLib.Client.Replica
{
    /// <summary>
    /// Reports upload and download progress to the attached handlers, and fetches file chunks while
    /// reporting download progress as they arrive.
    /// </summary>
    public interface IProgressProvider
    {
        /// <summary>
        /// Sends event to update the download progress to the attached handler(s).
        /// </summary>
        /// <param name="workspaceName">User friendly name of workspace.</param>
        /// <param name="relativePath">Relative path of the file.</param>
        /// <param name="processedData">Total amount of data processed.</param>
        void SendDownloadProgressToHandler(string workspaceName, string relativePath, long processedData);

        /// <summary>
        /// Sends event to update the upload progress to the attached handler(s).
        /// </summary>
        /// <param name="workspaceName">User friendly name of workspace.</param>
        /// <param name="relativePath">Relative path of the file.</param>
        /// <param name="processedData">Total amount of data processed.</param>
        void SendUploadProgressToHandler(string workspaceName, string relativePath, long processedData);

        /// <summary>
        /// Fetches bytes startByte through endByte of the node for the given sync through
        /// getFileDelegate. Download progress is reported while the fetch runs. processedBytes is
        /// the amount already received before this chunk, so the reported progress counts from that
        /// total instead of from zero. For example, with processedBytes at 1000 and a 500-byte
        /// chunk, progress goes up to 1500.
        /// </summary>
        Task<byte[]> GetDownloadMonitoredFile(
            GetFileDelegate getFileDelegate,
            IFileNode node,
            Guid syncID,
            long startByte,
            long endByte,
            long processedBytes);
    }
}
