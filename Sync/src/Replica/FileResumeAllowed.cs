/*
 * Decides whether a partly written temp file may be resumed: the file must exceed 10,000,000
 * bytes, the temp size must not exceed it, and the local range hash must match the supplied one.
 */
namespace Sync.Replica
{
    using System;
    using IO;
    using IO.Path;
    using Logging;
    using Utilities;

    public class FileResumeAllowed : BaseFileAction
    {
        public FileResumeAllowed(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public bool Execute(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime lastWriteTime)
        {
            // A file of exactly 10,000,000 bytes is refused; 10,000,001 passes this check.
            if (pFileNode.Size <= 10 * 1000 * 1000)
            {
                return false;
            }

            // A temp file equal in size to the file passes.
            if (pTempFileSize > pFileNode.Size)
            {
                return false;
            }

            return CalculateFileHashForFileRange(pFileNode.Path.Absolute, pTempFileSize) == pTempFileHash;
        }
    }
}
