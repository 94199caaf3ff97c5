/*
 * Lists the files directly inside a directory and drops any whose attributes include ReparsePoint.
 * The remaining entries are turned into file nodes against a root built from the replica's root
 * path.
 */
namespace Sync.Replica
{
    using System.Collections.Generic;
    using IPath = IO.Path.IPath;
    using System.IO;
    using System.IO.Abstractions;
    using IO;
    using IO.Path;
    using Node;
    using Utilities;

    public class GetFiles : BaseFileAction
    {
        public GetFiles(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica, asyncFileWriterFactory)
        {
        }

        public List<IFileNode> Execute(IPath path)
        {
            var filePaths = FileSystem.Directory.GetFiles(path.Absolute);
            var files = new List<IFileInfo>();

            foreach (var filePath in filePaths)
            {
                var fileInfo = FileSystem.FileInfo.FromFileName(filePath);

                if (fileInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    //it is a symbolic link
                    continue;
                }

                files.Add(fileInfo);
            }

            // A fresh LocalRootNode is made from the replica root's absolute path on every call.
            // It is handed to GetFileNodes with the kept entries; an empty directory passes an
            // empty array.
            return LocalDirectoryNode.GetFileNodes(new LocalRootNode(FileSystem.DirectoryInfo.FromDirectoryName(Replica.Root.Path.Absolute)), files.ToArray());
        }
    }
}
