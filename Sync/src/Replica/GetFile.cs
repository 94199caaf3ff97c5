/*
 * Reads the half-open byte range [start, end) of a local replica file into a new array. A null
 * node, a missing file and an invalid range are all rejected before the file is opened. Open and
 * read errors become SyncException codes, and bytes past end of file stay zero.
 */
namespace Sync.Replica
{
    using System;
    using System.IO;
    using IO;
    using global::Messaging;
    using global::Messaging.Enum;
    using Utilities;

    public class GetFile : BaseFileAction
    {
        public GetFile(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public byte[] Execute(IFileNode pNode, long pStartByte, long pEndByte)
        {
            if (pNode == null)
            {
                throw new SyncException(ResponseCode.NODE_NOT_FOUND_IN_ARCHIVE, "The provide node is null");
            }

            if (!FileSystem.File.Exists(pNode.Path.Absolute))
            {
                throw new SyncException(ResponseCode.FILE_NOT_FOUND, "The file [" + pNode.Path.Relative + "] could not be found on the filesystem.");
            }

            // The length sizes a byte array, so it must fit an int. For example, start 100 and end
            // 100 is allowed and returns an empty array.
            if (pStartByte < 0 || pEndByte < pStartByte || pEndByte - pStartByte > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(pEndByte), "The requested byte range [" + pStartByte + ", " + pEndByte + ") is not valid.");
            }

            byte[] buffer = new byte[pEndByte - pStartByte];

            try
            {
                // FileShare.ReadWrite lets the read proceed while another handle has the file open
                // for writing.
                using (FileStream fs = new FileStream(pNode.Path.Absolute, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Position = pStartByte;

                    int offset = 0;
                    // Read may return fewer bytes than requested, so the loop repeats until the
                    // buffer is full or the position reaches the file length. For example, a
                    // 50-byte file read for [40, 60) fills 10 bytes and leaves the last 10 zero.
                    do
                    {
                        offset += fs.Read(buffer, offset, buffer.Length - offset);
                    }
                    while (offset != buffer.Length && fs.Position < fs.Length);
                }
            }
            catch (Exception ex)
            {
                // The file can vanish between the existence check and opening; that case is
                // reported as FILE_NOT_FOUND, not as an unreadable node.
                if (ex is FileNotFoundException || ex is NullReferenceException)
                {
                    throw new SyncException(ResponseCode.FILE_NOT_FOUND, "The file [" + pNode.Path.Relative + "] could not be found on the filesystem, possibly deleted during data transfer.");
                }

                if (ex is UnauthorizedAccessException || ex is IOException)
                {
                    throw new SyncException(ResponseCode.NODE_NOT_READABLE, "The file [" + pNode.Path.Relative + "] could not be opened for reading.");
                }

                throw;
            }

            return buffer;
        }
    }
}
