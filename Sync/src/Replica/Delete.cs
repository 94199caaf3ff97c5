/*
 * Deletes a file, or a directory holding only ignored entries, from the local replica; a path that
 * is already gone counts as success. Read-only flags are cleared before deleting. A missing file
 * maps to FileNotFound, SyncExceptions pass through unchanged, and any other error is logged and
 * becomes FileAccessDenied.
 */
using System;
using IO;
using IO.Path;
using Messaging;
using Messaging.Enum;
using Sync.Utilities;
using System.IO;
using System.Linq;

namespace Sync.Replica
{
    public class Delete : BaseFileAction
    {

        public Delete(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica,  asyncFileWriterFactory)
        {
        }

        public void Execute(IPath path, NodeType pNodeType)
        {
            try
            {
                if (pNodeType == NodeType.File)
                {
                    // A file that no longer exists needs no work, so repeating a delete does
                    // nothing.
                    if (!FileSystem.File.Exists(path.Absolute))
                    {
                        return;
                    }

					var attributes = FileSystem.File.GetAttributes(path.Absolute);
					if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						FileSystem.File.SetAttributes(path.Absolute, attributes & ~FileAttributes.ReadOnly);
					}

					FileSystem.File.Delete(path.Absolute);
                }
                else
                {
                    // A directory that no longer exists is likewise a no-op.
                    if (!FileSystem.Directory.Exists(path.Absolute))
                    {
                        return;
                    }

					// With no ignore filter, any entry blocks the delete; with a filter, only
					// entries it does not filter block it. Ignored entries are removed by the
					// recursive delete below.
					if ((Replica.IgnoreFilter == null && FileSystem.Directory.EnumerateFileSystemEntries(path.Absolute).Any()) ||
                        FileSystem.Directory.EnumerateFileSystemEntries(path.Absolute).Any(s => !Replica.IgnoreFilter.Filter(s, Ignores.FilterMode.KeepAllRuleses)))
					{
						throw new SyncException(ResponseCode.VersionmismatchParentDirectoryNotEmpty, "The directory \"" + path.Relative + "\" to be deleted is not empty");
					}

					// The directory's attributes are read through the File API, and its read-only
					// flag is cleared before the recursive delete.
					var attributes = FileSystem.File.GetAttributes(path.Absolute);
					if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						FileSystem.File.SetAttributes(path.Absolute, attributes & ~FileAttributes.ReadOnly);
					}

					FileSystem.Directory.Delete(path.Absolute, true);
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                throw new SyncException(ResponseCode.FileNotFound, "");
            }
            catch (SyncException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw new SyncException(ResponseCode.FileAccessDenied, ex.Message);
            }
        }
	}
}
