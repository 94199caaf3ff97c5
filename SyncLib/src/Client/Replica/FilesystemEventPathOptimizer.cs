/*
 * Shrinks a batch of filesystem events into fewer sync paths. It groups the events by parent
 * directory, nests those groups into a tree, and can replace a directory with too many entries by
 * one FullSync event for that directory. Bad input, such as empty keys or invalid characters, and
 * any exception fall back to one FullSync event built from an empty relative path.
 * DirectoryStructure is one tree node; OptimizePaths builds the nodes, links each to its immediate
 * parent, optionally collapses them, and flattens the roots back into events.
 */
namespace SyncLib.Client.Replica
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Logging;
    using IO.filesystem.Watcher;
    using IO.Path;

    public class FilesystemEventPathOptimizer
    {
        /// <summary>
        /// One directory's events plus its child nodes; Size and Paths are recomputed on every read
        /// by walking the subtree.
        /// </summary>
        internal class DirectoryStructure
        {
            public string DirectoryPath { get; set; }
            public List<DirectoryStructure> SubDirectorys { get; private set; }
            public IEnumerable<IFilesystemEvent> Files { get; set; }
            public int Size
            {
                get
                {
                    // A collapsed node counts as one entry toward its parent's size, because it is
                    // emitted as one event.
                    if (IsCollapsed)
                    {
                        return 1;
                    }
                    return SubDirectorys.Sum(sd => sd.Size) + Files.Count();
                }
            }
            public bool IsCollapsed { get; set; }

            public IEnumerable<IFilesystemEvent> Paths
            {
                get
                {
                    var paths = new List<IFilesystemEvent>();

                    // A collapsed node replaces everything beneath it with one FullSync for its
                    // own directory; otherwise child nodes' paths come before the node's own
                    // files.
                    if (IsCollapsed)
                    {
                        paths.Add(new FilesystemEvent(GlobalPathFactory
                                                      .GetRootless()
                                                      .CreateFromRelativePath(DirectoryPath, ""),
                                                      FilesystemEventType.FullSync));
                    }
                    else
                    {
                        foreach (var sub in SubDirectorys)
                        {
                            paths.AddRange(sub.Paths);
                        }
                        paths.AddRange(Files);
                    }
                    return paths;
                }
            }

            public DirectoryStructure()
            {
                SubDirectorys = new List<DirectoryStructure>();
            }

            public override string ToString()
            {
                var sb = new StringBuilder();

                if (IsCollapsed)
                {
                    sb.AppendLine(DirectoryPath);
                }
                else
                {
                    foreach (var subDirPath in SubDirectorys)
                    {
                        sb.Append(subDirPath.ToString());
                    }
                    foreach (var subFilePath in Files)
                    {
                        sb.AppendLine(subFilePath.Path.Relative);
                    }
                }

                return sb.ToString();
            }

            public void CheckForCollapse(int max)
            {
                // Children are decided first, so a collapsed child already counts as 1 when this
                // node's size is taken. Example with max 3: a child with 5 files collapses to size
                // 1, and a parent with 2 files plus that child reaches 3, so it collapses into one
                // FullSync.
                SubDirectorys.ForEach(ds => ds.CheckForCollapse(max));

                IsCollapsed = Size >= max;
            }
        }

        private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<IFilesystemEvent> OptimizePaths(List<IFilesystemEvent> pPaths, int? pMaxSyncPathsPerDirectory = null)
        {
            try
            {
                // Null events are dropped first; if none remain, the empty filtered list is
                // returned.
                pPaths = pPaths.Where(e => null != e).ToList();

                if (pPaths.Count == 0)
                {
                    return pPaths;
                }

                //Check if a path is "null", if this so, do fullsync
                if (pPaths.Any(p => string.IsNullOrEmpty(p.Path.Key)))
                {
                    Log.Error("List of paths to optimize contained an empty string: Will FullSync");
                    return new List<IFilesystemEvent>()
                    {
                        new FilesystemEvent(GlobalPathFactory.GetRootless().CreateFromRelativePath("", ""), FilesystemEventType.FullSync)
                    };
                }

                //Check if a path has an illegal path character, in that case, do fullsync
                if (pPaths.Any(p => p.Path.Absolute.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != - 1))
                {
                    Log.Error("Path contains invalid characters, do a fullsync");
                    return new List<IFilesystemEvent>()
                    {
                        new FilesystemEvent(GlobalPathFactory.GetRootless().CreateFromRelativePath("", ""), FilesystemEventType.FullSync)
                    };
                }

                //Group equal paths
                pPaths = pPaths.GroupBy(x => x.Path.Key).Select(x => x.First()).ToList();

                // After deduplication keeps the first event per key, events are grouped by the
                // key's directory name. Keys of 248 characters or more fall out here and are
                // absent from the result. A group whose directory is itself one of the keys is
                // dropped, so those files are covered only by the directory's own event. The
                // descending path order becomes the order of the roots in the output.
                List<DirectoryStructure> structures = new List<DirectoryStructure>(pPaths
                                                                                   .Where(p => p.Path.Key.Length < 248)
                                                                                   .GroupBy(x => System.IO.Path.GetDirectoryName(x.Path.Key))
                                                                                   .Select(gd => new DirectoryStructure { Files = gd, DirectoryPath = gd.Key }).Where(ds => !pPaths.Any(y => y.Path.Key == ds.DirectoryPath))
                                                                                   .OrderByDescending(ds => ds.DirectoryPath));

                List<DirectoryStructure> parentedStructures = new List<DirectoryStructure>();

                structures.Where(d => !String.IsNullOrWhiteSpace(d.DirectoryPath)).ToList().ForEach
                (
                    delegate (DirectoryStructure dirStructure)
                    {
                        try
                        {
                            // Only the immediate parent is checked, so a node whose parent
                            // directory has no events of its own stays a root; an exception here
                            // is swallowed and also leaves it a root.
                            string parent = System.IO.Path.GetDirectoryName(dirStructure.DirectoryPath);

                            if (parent != dirStructure.DirectoryPath && (structures.Any(dsp => dsp.DirectoryPath == parent)))
                                {
                                    structures.First(dsp => dsp.DirectoryPath == parent).SubDirectorys.Add(dirStructure);
                                    parentedStructures.Add(dirStructure);
                                }
                        }
                        catch
                        {
                        }
                    }
                );

                // Attached nodes leave the top level so each is emitted once, through its parent's
                // Paths.
                structures.RemoveAll(ds => parentedStructures.Contains(ds));

                // Without a limit nothing collapses and every kept event is returned individually.
                if (pMaxSyncPathsPerDirectory != null)
                {
                    structures.ForEach(ds => ds.CheckForCollapse((int)pMaxSyncPathsPerDirectory));
                }

                return new List<IFilesystemEvent>(structures.SelectMany(ds => ds.Paths));
            }
            catch (Exception e)
            {
                // Any exception in the steps above yields the same single FullSync used for bad
                // input.
                Log.Error("Exception happend while optimizing paths, will FullSync", e);
                Log.Info(e);

                return new List<IFilesystemEvent>()
                {
                    new FilesystemEvent(GlobalPathFactory.GetRootless().CreateFromRelativePath("", ""), FilesystemEventType.FullSync)
                };
            }
        }
    }
}
