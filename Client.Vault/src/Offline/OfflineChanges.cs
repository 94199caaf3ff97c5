/*
 * Finds differences between disk and archive by comparing, for each folder, the archive's recorded
 * children with the filtered disk children, keyed by relative path. GetChanges walks depth-first
 * from the given path, recursing into every folder either side lists, and concatenates the
 * per-folder lists. Added and modified nodes come from disk, removed ones from the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ignores;
using IO;
using IO.Path;
using SyncLib.Archive;
using System.Linq;
using Sync;
using Sync.Replica;

namespace Client.Vault.Offline
{
    internal class OfflineChanges : IOfflineChanges
    {
        #region private fields
        /// <summary>
        /// Applied to disk children only, in FilterMode.Synchronize; archive children are compared
        /// unfiltered.
        /// </summary>
        private readonly IIgnoreFilter filter;

        /// <summary>
        /// Turns the absolute folder paths gathered during recursion back into IPath values.
        /// </summary>
        private readonly IPathFactory pathFactory;

        private readonly IClientArchive archive;

        private readonly IFileSystemActionsNew filesystemActions;
        #endregion

        #region construct
        public OfflineChanges(IClientArchive archive, IFileSystemActionsNew filesystemActions, IPathFactory pathFactory, IIgnoreFilter filter)
        {
            this.filter = filter;
            this.archive = archive;
            this.pathFactory = pathFactory;
            this.filesystemActions = filesystemActions;
        }
        #endregion

        #region public methods
        public (List<INodeInfo> modified, List<INodeInfo> added, List<INodeInfo> removed) GetChanges(IPath path)
        {
            return GetEventsFormFolder(path);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Returns this folder's changes first, then those of each subfolder in turn; recursion
        /// depth equals folder depth under path.
        /// </summary>
        private (List<INodeInfo> modified, List<INodeInfo> added, List<INodeInfo> removed) GetEventsFormFolder(IPath path)
        {
            IEnumerable<INodeInfo> archiveChildNodes = GetArchiveChildNodes(path);

            IEnumerable<INodeInfo> localChildNodes = GetFilesystemChildNodes(path);

            // ToDictionary throws ArgumentException if two children on one side share a relative
            // path. The dictionaries are new, so removals made to them below leave the node
            // sequences used for the folder list untouched.
            var (modified, added, removed) =
                GeChangeListsFromNodes(
                    archiveChildNodes.ToDictionary(n => n.Path.Relative, n => n),
                    localChildNodes.ToDictionary(n => n.Path.Relative, n => n));

            List<INodeInfo> allAdded = new List<INodeInfo>();
            List<INodeInfo> allModified = new List<INodeInfo>();
            List<INodeInfo> allRemoved = new List<INodeInfo>();

            allAdded.AddRange(added);
            allModified.AddRange(modified);
            allRemoved.AddRange(removed);

            // Distinct keeps a folder listed on both sides from being walked twice; a folder found
            // only on disk has no archive children, so all of its contents come back as added.
            List<string> dirs = archiveChildNodes.Where(n => n.Type == NodeType.Directory)
                .Select(n => n.Path.Absolute).ToList();
            dirs.AddRange(localChildNodes.Where(n => n.Type == NodeType.Directory).Select(n => n.Path.Absolute).ToList());

            foreach (string dir in dirs.Distinct())
            {
                (modified, added, removed) = GetEventsFormFolder(pathFactory.CreateFromAbsolutePath(dir));
                allAdded.AddRange(added);
                allModified.AddRange(modified);
                allRemoved.AddRange(removed);
            }

            return (allModified, allAdded, allRemoved);
        }



        private IEnumerable<INodeInfo> GetArchiveChildNodes(IPath path)
        {
           return archive.GetDirectoryChildren(path);
        }
        /// <summary>
        /// A DirectoryNotFoundException from listing makes the folder count as empty on disk, so
        /// each archived child of it is reported as removed and the walk goes on.
        /// </summary>
        private IEnumerable<INodeInfo> GetFilesystemChildNodes(IPath path)
        {
            try
            {
                return filter.Filter(
                    filesystemActions.GetChildNodes(path),
                    n => n.Path.Relative,
                    FilterMode.Synchronize);
            }
            catch (DirectoryNotFoundException)
            {
                return new List<INodeInfo>();
            }
        }

        /// <summary>
        /// Loops once over the smaller map (the archive on a tie) and removes each match from the
        /// other map, which mutates that argument. Example: archive {a, b} and disk {b, c, d};
        /// since 2 &lt;= 3 the archive is looped, a goes to removed, b is compared, and c and d are
        /// left over as added.
        /// </summary>
        private (List<INodeInfo> modified, List<INodeInfo> added, List<INodeInfo> removed) GeChangeListsFromNodes(
            Dictionary<string, INodeInfo> archiveNodes,
            Dictionary<string, INodeInfo> fileSystemNodes)
        {
            Dictionary<string, INodeInfo> loop, second;

            var loopingOnArchive = archiveNodes.Count <= fileSystemNodes.Count;
            if (loopingOnArchive)
            {
                loop = archiveNodes;
                second = fileSystemNodes;
            }
            else
            {
                loop = fileSystemNodes;
                second = archiveNodes;
            }

            List<INodeInfo> modified = new List<INodeInfo>();
            List<INodeInfo> added = new List<INodeInfo>();
            List<INodeInfo> removed = new List<INodeInfo>();

            foreach (var kvPair in loop)
            {
                var found = second.TryGetValue(kvPair.Key, out var node);
                if (found)
                {
                    // Removing the match leaves only unmatched keys in second for the step after
                    // the loop.
                    second.Remove(kvPair.Key);
                    // Only pairs where both sides are IFileNode are compared through Equals; any
                    // other matched pair adds nothing.
                    if (kvPair.Value is IFileNode fileNodeL && node is IFileNode fileNodeR)
                    {
                        if (!fileNodeL.Equals(fileNodeR))
                        {
                            // Always holds the disk node, whichever side is looped.
                            modified.Add(loopingOnArchive ? node : kvPair.Value);
                        }
                    }
                }
                else
                {
                    if (loopingOnArchive)
                        removed.Add(kvPair.Value);
                    else
                        added.Add(kvPair.Value);
                }
            }

            // Disk leftovers become added and archive leftovers become removed, whichever side was
            // looped.
            if (loopingOnArchive)
                added = second.Values.ToList();
            else
                removed = second.Values.ToList();

            return (modified, added, removed);
        }
        #endregion

    }

   
}
