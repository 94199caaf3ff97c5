using System;
using System.IO;

namespace IO.filesystem.windows.Path
{
    /// <summary>Windows name rules the watcher applies to the names FileSystemWatcher reports.</summary>
    public static class PathUtil
    {
        /// <summary>
        /// NTFS alternate data streams are reported as "name:stream"; a colon is in no Windows file name, so any colon
        /// after an optional drive ("C:\") marks a stream.
        /// </summary>
        public static bool IsWindowsFilestreamPath(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            int start = name.Length > 2 && name[1] == ':' && (name[2] == '\\' || name[2] == '/') ? 2 : 0;
            return name.IndexOf(':', start) >= 0;
        }

        /// <summary>
        /// Turns an 8.3 short name (with "~", e.g. "C:\PROGRA~1\x") into the long name; GetFullPath expands short
        /// names of existing paths. Anything else, and any failure, returns the input (the rule of 107's
        /// Utilities.Windows.Path.expandShortPathName).
        /// </summary>
        public static string ExpandShortPathName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOf('~') < 0 || (!System.IO.File.Exists(path) && !System.IO.Directory.Exists(path)))
                return path;
            try
            {
                return System.IO.Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
        }
    }
}
