/*
 * Reduces relative paths marked for recursive processing to a smaller set that still covers them.
 * KeepRelevantRecursivePaths splits the input by option. Folder paths go through
 * KeepDistinctRecursivePaths, which drops any path lying inside another kept path. RootFolder
 * paths go through KeepTopLevelRecursivePaths, which replaces each with its first segment. The two
 * results are then merged, and folder paths already covered by a top-level path are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IO.Path;

namespace IO.Helpers
{
    public class RelativePathPrioritizer
    {
        /// <summary>
        /// Used only to create the root path and the top-level paths; all other results are the
        /// input objects themselves.
        /// </summary>
        private readonly IRelativePathFactory pathFactory;
        public RelativePathPrioritizer(IRelativePathFactory pathFactory)
        {
            this.pathFactory = pathFactory;
        }

        public List<IRelativePath> KeepRelevantRecursivePaths(Dictionary<IRelativePath, PathPrioritizerOptions> paths)
        {
            // Entries marked None are ignored; the aliases Recursive and KeepFirstPath equal
            // Folder and KeepLongestPath equals RootFolder, so these filters select them too.
            var recPaths = paths.Where(kv => kv.Value == PathPrioritizerOptions.Folder).Select(kv => kv.Key);
            var recTLPaths = paths.Where(kv => kv.Value == PathPrioritizerOptions.RootFolder).Select(kv => kv.Key);

            var recPathsDistinct = KeepDistinctRecursivePaths(recPaths.ToList());
            var recTLPathsDistinct = KeepTopLevelRecursivePaths(recTLPaths.ToList());

            var result = new List<IRelativePath>(recTLPathsDistinct);

            // A single empty key means the root, which covers everything, so that path alone is
            // the answer; the Folder group is checked first and wins when both groups hold the
            // root.
            if (recPathsDistinct.Count == 1 && string.IsNullOrEmpty(recPathsDistinct[0].Key))
            {
                return recPathsDistinct;
            }

            if (recTLPathsDistinct.Count == 1 && string.IsNullOrEmpty(recTLPathsDistinct[0].Key))
            {
                return recTLPathsDistinct;
            }

            foreach (var path in recPathsDistinct)
            {
                // The separator added to the top-level key makes the prefix test match whole
                // segments only: top-level "A" drops "A\B\C" but keeps "AB\X" and "B\X", giving
                // ["A", "AB\X", "B\X"].
                var f = recTLPathsDistinct.FirstOrDefault(tl => path.Key.StartsWith(PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(tl.Key)));
                if (f == null)
                {
                    result.Add(path);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps one path per independent subtree, the outermost one, whatever the input order;
        /// dictionary keys carry a trailing separator so prefix tests compare whole segments.
        /// </summary>
        public List<IRelativePath> KeepDistinctRecursivePaths(List<IRelativePath> paths)
        {
            var uniquePaths = new Dictionary<string, IRelativePath>();

            foreach (var p in paths)
            {
                var pathWithSeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(p.Key);

                // An empty key ends the whole call with a single newly created root path and
                // throws away everything collected so far.
                if (string.IsNullOrEmpty(p.Key))
                {
                    return new List<IRelativePath>
                {
                    this.pathFactory.Create("")
                };
                }
                if (uniquePaths.Count == 0)
                {

                    uniquePaths.Add(pathWithSeparator, p);
                }
                else
                {
                    // Stored paths that equal the new one or lie inside it are replaced by it,
                    // e.g. stored "A\B\" and new "A" leave only "A\"; ToList reads the matches
                    // before the loop removes them from the dictionary, and a repeated path
                    // matches itself, so it is re-added rather than causing a duplicate-key error.
                    var related = uniquePaths.Where(bl => bl.Key.StartsWith(pathWithSeparator)).ToList();

                    if (related.Count > 0)
                    {
                        foreach (var r in related)
                        {
                            //new wins
                            uniquePaths.Remove(r.Key);
                        }
                        uniquePaths.Add(pathWithSeparator, p);
                    }
                    else
                    {
                        //try reverse
                        var seperatorIndex = pathWithSeparator.IndexOf(System.IO.Path.DirectorySeparatorChar); //get base
                        // Only stored paths sharing the first segment can be ancestors, so the
                        // search is narrowed to them, e.g. "A\B\C\" gives base "A\".
                        var baseFolder = pathWithSeparator.Substring(0, seperatorIndex);
                        baseFolder = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(baseFolder);

                        var existingBaseFolder = uniquePaths.Where(bl => bl.Key.StartsWith(baseFolder)).ToList();
                        if (existingBaseFolder.Count > 0)
                        {
                            var skip = false;

                            foreach (var b in existingBaseFolder)
                            {
                                var path = b.Value;
                                // A stored ancestor already covers the new path, so the new path
                                // is dropped: stored "A\B\" makes "A\B\C\" skip.
                                if (pathWithSeparator.StartsWith(PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key)))
                                {
                                    skip = true;
                                    break;
                                }
                            }

                            if (!skip)
                            {
                                uniquePaths.Add(pathWithSeparator, p);
                            }
                        }
                        else
                        {
                            uniquePaths.Add(pathWithSeparator, p);
                        }
                    }
                }
            }

            return uniquePaths.Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// Maps each path to its first segment and returns one new path per distinct segment, in
        /// first-seen order, e.g. "A\B", "A\C\D" and "E" give "A" and "E"; segments are compared
        /// case-sensitively.
        /// </summary>
        public List<IRelativePath> KeepTopLevelRecursivePaths(List<IRelativePath> paths)
        {
            var newPaths = new List<IRelativePath>();
            var topLevels = new List<string>();

            foreach (var path in paths)
            {
                // Returns the input root object itself and ignores all other paths.
                if (path.Key == "")
                {
                    //we only need root path
                    return new List<IRelativePath>() { path };
                }

                var pathWithSeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);
                var seperatorIndex = pathWithSeparator.IndexOf(System.IO.Path.DirectorySeparatorChar);
                var topLevel = pathWithSeparator.Substring(0, seperatorIndex);
                if (topLevels.Count == 0)
                {
                    topLevels.Add(topLevel);
                }
                else
                {
                    if (!topLevels.Contains(topLevel))
                    {
                        topLevels.Add(topLevel);
                    }
                }
            }

            foreach (var topLevel in topLevels)
            {
                newPaths.Add(this.pathFactory.Create(topLevel));
            }

            return newPaths;
        }
    }
}
