/*
 * Static string helpers for paths. They normalize separators and Unicode form, cut a root off an
 * absolute path, split a path into parent, name and cumulative prefixes, and detect or replace
 * listed characters and bad segment endings. Normalizing turns both slash kinds into the platform
 * separator, so the other helpers split and compare on that one character. A few helpers query
 * file attributes, drives and special folders.
 */
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using IO.File;
using System.IO;
using FileAttributes = System.IO.FileAttributes;
using System.Text.RegularExpressions;

namespace IO.Path
{
    public static class PathHelper
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof(PathHelper));

        /// <summary>
        /// Collapses any run of two or more forward slashes into one. Backslashes are turned into
        /// slashes before it runs.
        /// </summary>
        static readonly Regex repeatingSlashRegex = new Regex(@"/{2,}");

        /// <summary>
        /// Builds a new array of 39 characters on each read. Neither slash is included, so
        /// separators pass every check below.
        /// </summary>
        public static char[] InvalidCharacters
        {
            get
            {
                return new char[] {
                    '"', // " (quotation mark)
                    '<', // < (less than)
                    '>', // > (greater than)
                    '|', // | (vertical bar or pipe)
                    '\0', // 0x0 (null character)

                    // 31 control characters from Windows (0x1 to 0x1F)
                    (char)0x1, (char)0x2, (char)0x3, (char)0x4, (char)0x5, (char)0x6, (char)0x7, (char)0x8, (char)0x9, (char)0xA,
                    (char)0xB, (char)0xC, (char)0xD, (char)0xE, (char)0xF, (char)0x10, (char)0x11, (char)0x12, (char)0x13, (char)0x14,
                    (char)0x15, (char)0x16, (char)0x17, (char)0x18, (char)0x19, (char)0x1A, (char)0x1B, (char)0x1C, (char)0x1D, (char)0x1E,
                    (char)0x1F,

                    '?', // ? (question mark)
                    '*', // * (asterisk or star)
                    ':' // : (colon)
                };
            }
        }

        static readonly string strInvalidPathChars = new string(InvalidCharacters);
        /// <summary>
        /// Regex.Escape lets the whole list sit inside one character class, which matches any
        /// single listed character.
        /// </summary>
        static readonly Regex invalidCharactersRegex = new Regex(String.Concat("[", Regex.Escape(strInvalidPathChars), "]"));

        /// <summary>
        /// Turns both slash kinds into the platform separator, collapses runs, trims separators
        /// from both ends, applies Unicode form C and turns "." into "". Example with '/': "\a//b/"
        /// gives "a/b". If the Unicode step throws, a warning is logged and the partly processed
        /// text is returned, trimmed.
        /// </summary>
        public static string NormalizeRelativePath(string pPath)
        {
            try
            {
                if (String.IsNullOrEmpty(pPath))
                {
                    return String.Empty;
                }
                //lösch doppelte

                pPath = pPath.Replace(@"\", "/");
                pPath = repeatingSlashRegex.Replace(pPath, "/");

                if (System.IO.Path.DirectorySeparatorChar == '\\')
                {
                    pPath = pPath.Replace('/', System.IO.Path.DirectorySeparatorChar);
                }

                pPath = pPath.Trim(System.IO.Path.DirectorySeparatorChar);

                if (!pPath.IsNormalized())
                {
                    pPath = pPath.Normalize();
                }
                return (string.IsNullOrEmpty(pPath) || (pPath == ".")) ? "" : pPath;
            }
            catch (Exception e)
            {
                log.Warn("Error: " + e.Message);
                return pPath.Trim(System.IO.Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Example with '/': for root "/data/x", the path "/data/x/y" gives "y" and "/data/x" gives
        /// "". The path "/data/xy/z" is not cut, so a warning is logged and "data/xy/z" is
        /// returned. An empty root leaves the path whole.
        /// </summary>
        public static string GetRelativePath(string root, string fullPath)
        {
            if (String.IsNullOrEmpty(fullPath))
            {
                return "";
            }

            root = NormalizeAbsolutePath(root);
            fullPath = NormalizeAbsolutePath(fullPath);

            var relativePath = fullPath;

            if (!string.IsNullOrEmpty(root))
            {
                // Root is cut from the front only when fullPath starts with it at a segment boundary.
                if (fullPath.StartsWith(root, StringComparison.Ordinal) && (fullPath.Length == root.Length || fullPath[root.Length] == System.IO.Path.DirectorySeparatorChar))
                {
                    relativePath = fullPath.Substring(root.Length, fullPath.Length - root.Length);
                }
                else
                {
                    log?.Warn("Attempted to GetRelativePath for FullPath [" + fullPath + "] and Root: [" + root + "]. But the FullPath is not in that root?");
                }
            }

            return NormalizeRelativePath(relativePath);
        }

        /// <summary>
        /// Unlike the relative form, it keeps leading separators and trims only trailing ones. So
        /// "/a//b/" gives "/a/b", and a bare "/" gives "".
        /// </summary>
        public static string NormalizeAbsolutePath(string path)
        {
            path = path.Replace(@"\", "/");
            path = repeatingSlashRegex.Replace(path, "/");

            if (System.IO.Path.DirectorySeparatorChar == '\\')
            {
                path = path.Replace('/', System.IO.Path.DirectorySeparatorChar);
            }

            path = path.TrimEnd(System.IO.Path.DirectorySeparatorChar);

            if (!path.IsNormalized())
            {
                path = path.Normalize();
            }

            return path;
        }

        /// <summary>
        /// Anything whose attributes lack the Directory flag counts as a file.
        /// </summary>
        public static bool IsFile(string fullPath)
        {
            FileAttributes attr = File.File.GetAttributes(fullPath);
            return !attr.HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// Empty counts as safe. A path is rejected for any listed character, a final dot or space,
        /// or a segment ending in a space or dot before a separator, which also catches "./" and
        /// "../".
        /// </summary>
        public static bool IsSafePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            if (invalidCharactersRegex.IsMatch(path))
            {
                return false;
            }

            if (path.EndsWith(".")
                || path.EndsWith(" ")
                || path.Contains($" {System.IO.Path.DirectorySeparatorChar}")
                || path.Contains($".{System.IO.Path.DirectorySeparatorChar}")
                || path.Contains($"..{System.IO.Path.DirectorySeparatorChar}"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the listed characters with '_', then only the last character if it is a dot or
        /// space, then a space or dot before each separator. Example with '/': "a/../b " gives
        /// "a/._/b_".
        /// </summary>
        public static string Sanitize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }


            if (invalidCharactersRegex.IsMatch(path))
            {
                foreach (char c in InvalidCharacters)
                {
                    path = path.Replace(c, '_');
                }
            }


            if (path.EndsWith(".") || path.EndsWith(" "))
            {
                path = path.Remove(path.Length - 1, 1) + "_";
            }

            if (path.Contains($" {System.IO.Path.DirectorySeparatorChar}"))
            {
                path = path.Replace($" {System.IO.Path.DirectorySeparatorChar}", $"_{System.IO.Path.DirectorySeparatorChar}");
            }

            if (path.Contains($".{System.IO.Path.DirectorySeparatorChar}"))
            {
                path = path.Replace($".{System.IO.Path.DirectorySeparatorChar}", $"_{System.IO.Path.DirectorySeparatorChar}");
            }

            if (path.Contains($"..{System.IO.Path.DirectorySeparatorChar}"))
            {
                path = path.Replace($"..{System.IO.Path.DirectorySeparatorChar}", $"__{System.IO.Path.DirectorySeparatorChar}");
            }

            return path;
        }

        /// <summary>
        /// Sanitizes first, then turns both slash kinds into '_', so the result has no separators.
        /// </summary>
        public static string SanitizeFileName(string pFileName)
        {
            pFileName = Sanitize(pFileName);

            pFileName = pFileName.Replace('\\', '_');
            pFileName = pFileName.Replace('/', '_');

            return pFileName;
        }

        /// <summary>
        /// Only '/' is mapped to the platform separator, so on non-Windows systems backslashes stay
        /// ordinary characters. Trailing separators are dropped before the cut. "a/b/c/" gives
        /// "a/b", while "/a" and a single name both give "".
        /// </summary>
        public static string GetParent(string path)
        {
            path = path.Replace('/', System.IO.Path.DirectorySeparatorChar);

            string result;
            string input = path.TrimEnd(System.IO.Path.DirectorySeparatorChar);

            if (input.Contains(System.IO.Path.DirectorySeparatorChar))
            {
                int lastIndex = input.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                result = input.Substring(0,lastIndex);
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Cuts the parent and one separator off the front of the input. This works because
        /// GetParent's slash swap keeps the length. Example: "a/b/c/" has parent "a/b", so "c/" is
        /// left and normalized to "c". With no parent, the whole input is normalized.
        /// </summary>
        public static string GetName(string path)
        {
            var parent = GetParent(path);
            string name = path;

            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(parent))
            {
                if (!parent.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    parent = parent + System.IO.Path.DirectorySeparatorChar;
                }
                name = path.Substring(parent.Length, path.Length - parent.Length);
            }

            return NormalizeRelativePath(name);
        }

        /// <summary>
        /// Example: "a/b/c" gives "a", "a/b", "a/b/c". Empty segments from doubled or trailing
        /// separators repeat the previous prefix, since normalizing collapses them.
        /// </summary>
        public static List<string> GetAllPathsInPath(string path)
        {
            var results = new List<string>();
            var parts = path.Split(System.IO.Path.DirectorySeparatorChar);

            var processing = "";
            foreach (var p in parts)
            {
                processing = processing + System.IO.Path.DirectorySeparatorChar + p;
                processing = NormalizeRelativePath(processing);
                results.Add(processing);
            }

            return results;
        }

        /// <summary>
        /// Null and empty both give "", and "" is a prefix of every string in StartsWith tests.
        /// </summary>
        public static string EnsurePathEndsWithDirectorySeparatorIfNotEmpty(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            string dirSeparator = System.IO.Path.DirectorySeparatorChar + "";
            if (!path.EndsWith(dirSeparator))
            {
                path = path + System.IO.Path.DirectorySeparatorChar + "";
            }

            return path;
        }

        /// <summary>
        /// Removes at most one trailing separator.
        /// </summary>
        public static string EnsurePathDoesNotEndsWithDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            string dirSeparator = System.IO.Path.DirectorySeparatorChar + "";
            if (path.EndsWith(dirSeparator))
            {
                path = path.Remove(path.Length -1 , 1);
            }

            return path;
        }

        public static List<IPath> GetInvalidCharPaths(List<IPath> paths)
        {
            var pathsWithInvalidChars = new List<IPath>();

            foreach (var path in paths)
            {
                // Tests the path below its root, so a drive colon such as "C:" does not count.
                if (InvalidCharacters.Any(c => path.Relative.Contains(c)))
                {
                    pathsWithInvalidChars.Add(path);
                }
            }

            return pathsWithInvalidChars;
        }

        /// <summary>
        /// Returns false for a network or removable drive, and for a directory that is exactly one
        /// of the special folders. The comparison pads both with a separator and is case-sensitive,
        /// so folders below a special folder still pass.
        /// </summary>
        public static bool IsSyncableDirectory(DirectoryInfo directory)
        {
            var sync = true;
            var di = new DriveInfo(directory.Root.FullName);
            var fullPath = EnsurePathEndsWithDirectorySeparatorIfNotEmpty(directory.FullName);

            if (di.DriveType == DriveType.Network || 
                di.DriveType == DriveType.Removable)
            {
                return false;
            }


            // A special folder that is absent resolves to "", which never equals the non-empty
            // padded path.
            foreach (var k in Enum.GetValues(typeof(Environment.SpecialFolder)))
            {
                var specialFolder = EnsurePathEndsWithDirectorySeparatorIfNotEmpty(Environment.GetFolderPath((Environment.SpecialFolder)k));
                if (fullPath.Equals(specialFolder))
                {
                    return false;
                }
            }

            return sync;
        }

        /// <summary>
        /// Returns the shortest leading part of the path that ends at a segment boundary and is
        /// still unsafe. It drops the last segment until the rest checks as safe. It throws if the
        /// path is empty or already safe.
        /// </summary>
        public static string GetPathWithInvalidChar(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException($"Argument \"path\" is null or empty");
            }

            if (IsSafePath(path))
            {
                throw new ArgumentException($"Argument \"path\" does not have invalid characters");
            }

            // Holds segment lengths from last to first, one per removal. Example with '/':
            // "a/b?/c" gives 1, 2, 1. Dropping "c" leaves "a/b?", which is still unsafe. Dropping
            // "b?" leaves "a", which is safe, so "a/b?" is returned.
            var queueLengths = new Queue<int>(
                    path.Split(System.IO.Path.DirectorySeparatorChar).Reverse().Select(p => p.Length)
                );
            var pathWithInvalidChar = path;

            do
            {
                if (IsSafePath(path))
                {
                    return pathWithInvalidChar;
                }

                pathWithInvalidChar = path;
                var removeLength = queueLengths.Dequeue();
                path = path.Remove(path.Length - removeLength, removeLength);
                path = path.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            } while (queueLengths.Count != 0);


            return pathWithInvalidChar;
        }
    }
}
