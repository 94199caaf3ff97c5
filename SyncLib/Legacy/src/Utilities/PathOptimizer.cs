/*
 * Shrinks a list of replica events into fewer sync paths. optimizePaths drops nulls and duplicate
 * keys, and returns a single FullSync event instead when a key is empty, a path has invalid
 * characters, a key is 248 characters or longer, or any step throws. Remaining files are grouped
 * by parent directory into DirectoryStructure nodes, and each nested group is placed under its
 * immediate parent group. When a per-directory maximum is given, large groups collapse into one
 * FullSync event for their directory before the tree is flattened back into events.
 */
using SyncLib.DB;
namespace SyncLib.Utilities
{
    using SyncLib.Event;
    using SyncLib.Replica;
    using Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    public static class PathOptimizer
    {
        private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<IReplicaEvent> optimizePaths(List<IReplicaEvent> pPaths, int? pMaxSyncPathsPerDirectory = null)
        {
            try
            {
                // Null entries go first so the key checks below never touch a null event; an empty
                // list is returned as it is.
                pPaths = pPaths.Where(e => { return e != null; }).ToList();
                if (pPaths.Count == 0)
                    return pPaths;

                // One empty key makes the whole list unusable, so nothing from it is kept.
                if (pPaths.Any(p => string.IsNullOrEmpty(p.Path.Key)))
                {
                    Log.Error("List of paths to optimize contained an empty string: Will FullSync");
                    return new List<IReplicaEvent>() { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
                }

                // Delete Paths containg invalid chars
                if (pPaths.Any(p => -1 != p.Path.Absolute.IndexOfAny(Path.GetInvalidPathChars())))
                {
                    Log.Error("Path contains invalid characters, do a fullsync");
                    return new List<IReplicaEvent>() { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
                }

                // Keeps the first event for each key in list order, so for two events keyed a/b
                // only the earlier one survives.
                pPaths = pPaths.GroupBy(x => x.Path.Key).Select(x => x.First()).ToList();

                // A key of 248 characters or more cannot be placed in the directory tree, so the
                // whole sync falls back to a full sync of the root.
                if (pPaths.Any(p => p.Path.Key.Length >= 248))
                {
                    Log.Error("List of paths to optimize contained a path that is too long: Will FullSync");
                    return new List<IReplicaEvent>() { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
                }

                // Keys of 248 characters or more have already led to a full sync above. Files are
                // grouped by parent directory, and groups whose directory is
                // itself in the list are dropped because that directory's own event covers them.
                // Sorting deepest paths first is what the parent search below relies on.
                var structures = new List<DirectoryStructure>(pPaths.Where(p => p.Path.Key.Length < 248).GroupBy(x => Path.GetDirectoryName(x.Path.Key)).Select(gd => new DirectoryStructure { Files = gd, DirectoryPath = gd.Key }).Where(ds => !pPaths.Any(y => y.Path.Key == ds.DirectoryPath)).OrderByDescending(ds => ds.DirectoryPath));
                List<DirectoryStructure> parentedStructures = new List<DirectoryStructure>();
                // Each group with a directory name goes under the group of its immediate parent
                // when one exists. For a/b/c the lookup is a/b, so if only a and a/b/c are groups,
                // a/b/c stays at top level. Groups of files with no directory part are never
                // attached.
                structures.Where(d => !string.IsNullOrWhiteSpace(d.DirectoryPath)).ToList().ForEach(dirStructure =>
                {
                    // A failure for one directory leaves that group at top level instead of ending
                    // the loop.
                    try
                    {
                        var parent = Path.GetDirectoryName(dirStructure.DirectoryPath);
                        if (parent != dirStructure.DirectoryPath && structures.Any(dsp => dsp.DirectoryPath == parent))
                        {
                            structures.First(dsp => dsp.DirectoryPath == parent).SubDirectorys.Add(dirStructure);
                            parentedStructures.Add(dirStructure);
                        }

                    }
                    catch { }


                });

                // Attached groups leave the top level only after the loop, so the parent lookups
                // above can still find groups that were themselves attached to a grandparent.
                structures.RemoveAll(ds => parentedStructures.Contains(ds));

                // Without a maximum no group collapses, and every kept file event comes back
                // unchanged.
                if (pMaxSyncPathsPerDirectory != null)
                {
                    structures.ForEach(ds => ds.CheckForCollapse(pMaxSyncPathsPerDirectory.Value));
                }
                // Each remaining top-level group is flattened through Paths, which also walks its
                // attached subgroups.
                return new List<IReplicaEvent>(structures.SelectMany(ds => ds.Paths));
            }
            catch (Exception ex)
            {
                Log.Error("Exception happend while optimizing paths, will FullSync",ex);          
                Log.Info(ex);
                  return new List<IReplicaEvent>() { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
            }
        }

        private static string RewriteWithoutInvalidChars(string path)
        {
            string[] pathElms = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            List<string> pathElms_approved = new List<string>();
            bool approved = true;
            foreach (string pathElm in pathElms)
            {
                approved = approved && !pathElm.Any(c => InvalidChars.Contains(c))
                    && !Path.GetFileNameWithoutExtension(pathElm).EndsWith(" ")
                    && !pathElm.EndsWith(".");

                if (approved)
                    pathElms_approved.Add(pathElm);
            }

            return Path.Combine(pathElms_approved.ToArray());
        }

        private static List<char> InvalidChars
        {
            get
            {
                var invalidChars = new List<char>();
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    invalidChars.AddRange(Path.GetInvalidFileNameChars());
                    invalidChars.AddRange(Path.GetInvalidPathChars());
                    invalidChars.Add(':');
                    invalidChars.Remove('*');
                }

                return invalidChars;
            }
        }

        /// <summary>
        /// foldername, filepaths and subfolders
        /// </summary>
        internal class DirectoryStructure
        {
            public DirectoryStructure()
            {
                this.SubDirectorys = new List<DirectoryStructure>();
            }

            public string DirectoryPath { get; set; }

            public List<DirectoryStructure> SubDirectorys { get; private set; }

            public IEnumerable<IReplicaEvent> Files { get; set; }
            /// <summary>
            /// Counts the events this group will emit: 1 when collapsed, otherwise its files plus
            /// its subgroups' sizes; for example, 3 files and one open subgroup with 2 files gives
            /// 5.
            /// </summary>
            public int Size { get { return IsCollapsed ? 1 : SubDirectorys.Sum(sd => sd.Size) + Files.Count(); } }
            public bool IsCollapsed { get; set; } = false;
            /// <summary>
            /// A collapsed group yields one FullSync event for its directory in place of everything
            /// beneath it; otherwise subgroup paths come first, then this group's own files.
            /// </summary>
            public IEnumerable<IReplicaEvent> Paths
            {
                get
                {
                    var result = new List<IReplicaEvent>();
                    if (IsCollapsed)
                    {
                        result.Add(new ReplicaEvent(this.DirectoryPath, "", ReplicaEventType.FullSync));
                    }
                    else
                    {
                        foreach(var subDirs in SubDirectorys)
                        {
                            result.AddRange(subDirs.Paths);
                        }
                        result.AddRange(Files);
                    }
                    return result;
                }
            }

            /// <summary>
            /// Prints collapsed directories or relative file paths, one per line, with subgroups
            /// before files.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                if (IsCollapsed)
                    sb.AppendLine(DirectoryPath);
                else
                {
                    foreach (DirectoryStructure ds in SubDirectorys)
                        sb.Append(ds.ToString());
                    foreach (var file in Files)
                        sb.AppendLine(file.Path.Relative);
                }
                return sb.ToString();
            }

            /// <summary>
            /// Children are checked first so Size sees their collapsed sizes; with max 3, a
            /// subgroup of 4 files collapses to size 1, and its parent with 1 file then has size 2
            /// and stays open.
            /// </summary>
            public void CheckForCollapse(int max)
            {
                this.SubDirectorys.ForEach(ds => ds.CheckForCollapse(max));
                this.IsCollapsed = (this.Size >= max);
            }
        }
    }
}
