/*
 * Reduces a list of replica events before syncing. It drops nulls and duplicate keys, groups file
 * events by parent directory, and nests those groups into a tree. With a limit given, any
 * directory whose event count reaches that limit collapses into one FullSync event for that
 * directory. An empty key, an invalid path character or any exception makes it return a single
 * FullSync event with empty root and path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Logging;
using SyncLib.DB;
using Sync.Replica;

namespace SyncLib.Utilities
{
    public static class ReplicaEventPathOptimizer
    {
        /// <summary>
        /// One node of the grouping tree: the events whose parent directory is DirectoryPath, plus
        /// child nodes for deeper directories.
        /// </summary>
        internal class DirectoryStructure
        {
            public string DirectoryPath { get; set; }

            public List<DirectoryStructure> SubDirectorys { get; private set; }

            public DirectoryStructure()
            {
                SubDirectorys = new List<DirectoryStructure>();
            }

            public IEnumerable<IReplicaEvent> Files { get; set; }

            /// <summary>
            /// Counts events at and below this node, but a collapsed node counts as 1; two files
            /// plus one open child holding three files give 5.
            /// </summary>
            public int Size
            {
                get
                {
                    if (!IsCollapsed)
                        return SubDirectorys.Sum(sd => sd.Size) + Files.Count();
                    else
                        return 1;
                }
            }

            public bool IsCollapsed { get; set; }

            /// <summary>
            /// Turns the tree back into events. A collapsed node yields one FullSync event for its
            /// directory instead of everything beneath it; otherwise the children's events come
            /// first, then this node's files.
            /// </summary>
            public IEnumerable<IReplicaEvent> Paths
            {
                get
                {
                    var result = new List<IReplicaEvent>();
                    if (IsCollapsed)
                    {
                        result.Add(new ReplicaEvent(DirectoryPath, "", ReplicaEventType.FullSync));
                    }
                    else
                    {
                        foreach (var subDir in SubDirectorys)
                        {
                            result.AddRange(subDir.Paths);
                        }
                        result.AddRange(Files);
                    }
                    return result;

                }
            }

            public override string ToString()
            {
                var setSum = new StringBuilder();
                if (IsCollapsed)
                {
                    setSum.AppendLine(DirectoryPath);
                }
                else
                {
                    foreach (var subdir in SubDirectorys)
                    {
                        setSum.Append(subdir.ToString());
                    }
                    foreach (var file in Files)
                    {
                        setSum.AppendLine(file.Path.Relative);
                    }
                }
                return setSum.ToString();
            }

            /// <summary>
            /// Children are checked first, so their collapse already shrinks Size here. With max 3,
            /// a child with 4 files collapses to size 1, and a parent holding that child and one
            /// file has size 2 and stays open.
            /// </summary>
            public void CheckForCollapse(int max)
            {
                SubDirectorys.ForEach(ds => ds.CheckForCollapse(max));
                IsCollapsed = Size >= max;
            }
        }
        private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public static List<IReplicaEvent> optimizePaths(List<IReplicaEvent> pPaths, int? pMaxSyncPathsPerDirectory = null)
        {
            try {
                // Null events are dropped first, so an all-null list returns empty rather than
                // forcing a full sync.
                pPaths = pPaths.Where(e => e != null).ToList();

                if (pPaths.Count == 0)
                    return pPaths;


                if (pPaths.Any(p => string.IsNullOrEmpty(p.Path.Key)))
                {
                    Log.Error("List of paths to optimize contained an empty string: Will FullSync");
                    return new List<IReplicaEvent> { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
                }

                if (pPaths.Any(p => p.Path.Absolute.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1))
                {
                    Log.Error("Path contains invalid characters, do a fullsync");
                    return new List<IReplicaEvent> {new ReplicaEvent("", "", ReplicaEventType.FullSync) };
                }

                // Remove duplicates
                pPaths = pPaths.GroupBy(x => x.Path.Key).Select(x => x.First()).ToList();

                //Group Files by their directory. All of these groups should have at least one file in them or else they wouldn't show up here
                var structures = new List<DirectoryStructure>(pPaths
                    .Where(p=>p.Path.Key.Length < 248) // filters all reps that have a path that is to long.
                    .GroupBy(x => System.IO.Path.GetDirectoryName(x.Path.Key))
                    .Select(gd => new DirectoryStructure { Files = gd, DirectoryPath = gd.Key })
                     // Filter out directory Structures that have directorys in the list of repl events     
                    .Where(ds => !pPaths.Any(y => y.Path.Key == ds.DirectoryPath))
                    .OrderByDescending(ds => ds.DirectoryPath));
                // Groups adopted by a parent are only collected here and removed after the loop;
                // removing them during the loop would hide them from later lookups by their own
                // child groups.
                var parentedStructures = new List<DirectoryStructure>();

                structures
                    .Where(d => !string.IsNullOrWhiteSpace(d.DirectoryPath))
                    // Look for structures that are actually subdirectories of other structures, then add them to their parents and mark them to be removed from the base list
                    .ToList()
                    .ForEach(dirStructure =>
                    {
                        try
                        {
                            // Only the direct parent directory is searched, so a group with no
                            // group for its direct parent stays top-level even when a group exists
                            // further up.
                            var parent = System.IO.Path.GetDirectoryName(dirStructure.DirectoryPath);
                            if (parent != dirStructure.DirectoryPath &&
                                    structures.Any(dsp => dsp.DirectoryPath == parent))
                            {
                                structures
                                    .First(dsp => dsp.DirectoryPath == parent)
                                    .SubDirectorys.Add(dirStructure);
                                parentedStructures.Add(dirStructure);
                            }
                        }
                        catch { }
                    });
                // Remove the structures that have been given parents from the base list
                structures.RemoveAll(ds => parentedStructures.Contains(ds));

                // Without a limit nothing collapses, and every remaining event is returned
                // individually.
                if (pMaxSyncPathsPerDirectory != null)
                {
                    structures.ForEach(ds => ds.CheckForCollapse((int)pMaxSyncPathsPerDirectory));
                }

                // Top-level groups keep their descending directory order when flattened.
                return new List<IReplicaEvent>(structures.SelectMany(ds => ds.Paths));
            }
            catch (Exception ex)
            {
                // Any failure during grouping falls back to one full sync instead of returning a
                // partial list.
                Log.Error("Exception happend while optimizing paths, will FullSync", ex);
                Log.Info(ex);
                return new List<IReplicaEvent> { new ReplicaEvent("", "", ReplicaEventType.FullSync) };
            }
        }
    }
    
}
