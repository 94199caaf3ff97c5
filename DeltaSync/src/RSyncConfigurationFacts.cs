using DeltaSync.DornevioFile;
using System.Collections.Generic;

namespace DeltaSync
{
    /// <summary>
    /// Rsync configuration model
    /// </summary>
    public interface IRSyncConfiguration
    {
        /// <summary>
        /// Gets individual chunk size for transmission.
        /// </summary>
        int TransitionChunkSize { get; set; }
        /// <summary>
        /// Gets or sets a value indicates whether Rsync should be used.
        /// </summary>
        bool IsRsyncEnabled { get; set; }
        /// <summary>
        /// Gets or sets a value indicates whether changes needs to be chunked to be transferred.
        /// </summary>
        /// <param name="delta">A delta member for checking the content size.</param>
        bool NeedsChunking(BraberiaFileDelta delta);
        /// <summary>
        /// Gets or sets a value indicates whether changes needs to be chunked to be transferred.
        /// </summary>
        /// <param name="signature">A signature member for checking the content size.</param>
        bool NeedsChunking(BraberiaFileSignature signature);
        /// <summary>
        /// Gets or sets a value indicates whether file is eligible for rsync.
        /// </summary>
        /// <param name="fileSize">File size of the original file.</param>
        /// <param name="delta">A delta member for change percentage.</param>
        bool RequiresRsync(long fileSize, BraberiaFileDelta delta);
        /// <summary>
        /// Gets or sets a value indicates whether file is eligible for rsync.
        /// </summary>
        /// <param name="file">Dornevio file to check.</param>
        /// <param name="oldFileSize">File size of the original file.</param>
        bool RequiresRsync(BraberiaFile file, long oldFileSize);
        /// <summary>
        /// Gets or sets a value indicates whether file is eligible for rsync.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <param name="fileSize">File size</param>
        bool RequiresRsync(string filePath, long fileSize, long newFileSize);
        /// <summary>
        /// Gets a value indicates whether the instance is a default configuration.
        /// </summary>
        bool IsDefault { get; }
        /// <summary>
        /// Gets or sets a minimum size of file that can be synchronized.
        /// </summary>
        long MinFileSize { get; set; }
        /// <summary>
        /// Gets or sets a maximum percentage of file changes that can be processed.
        /// </summary>
        double MaxDeltaChangePercentage { get; set; }
        /// <summary>
        /// Gets or sets a list of file extensions that can be processed.
        /// </summary>
        List<string> FileExtensionInclusions { get; set; }

    }
}
