/*
 * Reduces a set of tagged paths to a short list that covers them all. Folder entries are pruned so
 * that no kept path lies inside another. RootFolder entries are collapsed to their first segment.
 * KeepRelevantRecursivePaths runs both reductions and then drops any Folder result that lies under
 * a kept first segment. An empty key in either group stands for everything and is returned alone.
 */
using IO.Path;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IO.Helpers
{
    public class PathPrioritizer
    {
        /// <summary>
        /// Builds the paths returned for an empty key and for each first segment.
        /// </summary>
        readonly IPathFactory pathFactory;

        public PathPrioritizer(IPathFactory pathFactory)
        {
            this.pathFactory = pathFactory;
        }

        /// <summary>
        /// Entries tagged with any other option are ignored. The Folder group is checked for an
        /// empty key before the RootFolder group, so when both reduce to an empty key the Folder
        /// result is returned. Example with '/' as separator: RootFolder {"a/x"} gives "a", and
        /// Folder {"a/b", "c/d"} stays as it is. "a/b" starts with "a/" and is dropped, so the
        /// result is ["a", "c/d"].
        /// </summary>
        public List<IPath> KeepRelevantRecursivePaths(Dictionary<IPath, PathPrioritizerOptions> paths)
        {
            var pathsDirs = paths.Where(kv => kv.Value == PathPrioritizerOptions.Folder).Select(kv => kv.Key);
            var pathsTopLevelDirs = paths.Where(kv => kv.Value == PathPrioritizerOptions.RootFolder).Select(kv => kv.Key);

            var selected = KeepDistinctRecursivePaths(pathsDirs.ToList());
            var selectedTopLevel = KeepTopLevelRecursivePaths(pathsTopLevelDirs.ToList());

            var finalList = new List<IPath>(selectedTopLevel);

            if (selected.Count == 1 && string.IsNullOrEmpty(selected[0].Key))
            {
                return selected;
            }

            if (selectedTopLevel.Count == 1 && string.IsNullOrEmpty(selectedTopLevel[0].Key))
            {
                return selectedTopLevel;
            }

            foreach (var s in selected)
            {
                // Appending the separator makes the prefix test match whole segments, so "ab/c" is
                // not taken to lie under "a".
                var largerPath = selectedTopLevel.FirstOrDefault(tl =>
                {
                    return s.Key.StartsWith(IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(tl.Key));
                });

                if (largerPath == null)
                {
                    finalList.Add(s);
                }
            }

            return finalList;
        }

        /// <summary>
        /// Keys the working set by each path plus a trailing separator, so prefix tests compare
        /// whole segments. A new path replaces every kept path under or equal to it. It is skipped
        /// when it lies under a kept path, and added otherwise. An empty key stops the scan and
        /// returns one empty path. Example: "a/b/c", "a/b", "a/x", "a/b/c" gives "a/b" and "a/x".
        /// </summary>
        public List<IPath> KeepDistinctRecursivePaths(List<IPath> paths)
        {
            Dictionary<string, IPath> finalPaths = new Dictionary<string, IPath>();

            foreach (var p in paths)
            {
                var pathWithSeparator = IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(p.Key);

                if (string.IsNullOrEmpty(p.Key))
                {
                    return new List<IPath> { pathFactory.CreateFromRelativePath("") };
                }

                if (finalPaths.Count == 0)
                {
                    finalPaths.Add(pathWithSeparator, p);
                }
                else
                {
                    var results = finalPaths.Where(bl => bl.Key.StartsWith(pathWithSeparator)).ToList();
                    if (results.Count > 0)
                    {
                        foreach (var result in results)
                        {
                            finalPaths.Remove(result.Key);
                        }

                        finalPaths.Add(pathWithSeparator, p);
                    }
                    else
                    {
                        // The padded path always ends with a separator, so the index is found and
                        // baseFolder is the first segment, which narrows the kept entries that
                        // could be parents.
                        var indexOfSeparator = pathWithSeparator.IndexOf(System.IO.Path.DirectorySeparatorChar);
                        var baseFolder = pathWithSeparator.Substring(0, indexOfSeparator);
                        baseFolder = IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(baseFolder);

                        var resultsBaseFolder = finalPaths.Where(bl => bl.Key.StartsWith(baseFolder)).ToList();
                        if (resultsBaseFolder.Count > 0)
                        {
                            bool isChild = false;

                            foreach (var baseFolderResult in resultsBaseFolder)
                            {
                                var value = baseFolderResult.Value;
                                if (pathWithSeparator.StartsWith(IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(value.Key)))
                                {
                                    isChild = true;
                                    break;
                                }
                            }

                            if (!isChild)
                            {
                                // no parent path with base folder prefix found, safe to add
                                finalPaths.Add(pathWithSeparator, p);
                            }
                        }
                        else
                        {
                            // no results with the same base folder prefix, safe to add
                            finalPaths.Add(pathWithSeparator, p);
                        }
                    }

                }

            }

            return finalPaths.Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// Keeps the distinct first segments in first-seen order, so "a/b", "a/c", "d" gives "a"
        /// and "d". A key that is exactly "" returns that path alone.
        /// </summary>
        public List<IPath> KeepTopLevelRecursivePaths(List<IPath> paths)
        {
            var finalPaths = new List<IPath>();
            var discoveredDirectories = new List<string>();

            foreach (var p in paths)
            {
                if (p.Key == "")
                {
                    return new List<IPath> { p };
                }

                var pathWithSeparator = IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(p.Key);
                var indexOfSeparator = pathWithSeparator.IndexOf(System.IO.Path.DirectorySeparatorChar);
                var baseFolder = pathWithSeparator.Substring(0, indexOfSeparator);

                if (discoveredDirectories.Count == 0)
                {
                    discoveredDirectories.Add(baseFolder);
                }
                else
                {
                    var results = discoveredDirectories.Contains(baseFolder);
                    if (results == false)
                    {
                        discoveredDirectories.Add(baseFolder);
                    }
                }
            }

            foreach (var directory in discoveredDirectories)
            {
                finalPaths.Add(pathFactory.CreateFromRelativePath(directory));
            }

            return finalPaths;
        }
    }
}
