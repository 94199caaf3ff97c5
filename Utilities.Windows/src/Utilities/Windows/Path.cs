/*
 * Returns the given path unchanged unless it contains a tilde, passes the final-name check and
 * names an existing file or directory; in that case it returns System.IO.Path.GetFullPath of it.
 * Any exception also returns the input, so null or empty input comes back as given.
 */
using IOPath = System.IO.Path;
using System;
using System.IO;
using Utilities.Interfaces;
using Logging;

namespace Utilities.Windows
{
    public class Path : IPath
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof (Path));

        public string expandShortPathName(string pShortName)
        {
            try
            {
                if (string.IsNullOrEmpty(pShortName) || !pShortName.Contains("~"))
                {
                    return pShortName;
                }

                // if the file name starts with a tilde (~) there is nothing to do.
                if (pShortName.Contains(IOPath.DirectorySeparatorChar.ToString()))
                {
                    string onlyFileName = pShortName.Substring(pShortName.LastIndexOf(IOPath.DirectorySeparatorChar));
                    if (onlyFileName.StartsWith("~", StringComparison.Ordinal))
                    {
                        Log.Warn("Don't expand shortname on " + pShortName +" filename = " + onlyFileName + " because it starts with a ~");
                        return pShortName;
                    }
                }

                // Paths that do not exist come back exactly as given; for example, C:\NOPE~1\x is
                // returned unchanged when nothing exists there.
                if (!File.Exists(pShortName) && !Directory.Exists(pShortName))
                {
                    return pShortName;
                }

                return System.IO.Path.GetFullPath(pShortName);
            }
            catch (Exception)
            {
                return pShortName;
            }
        }

    }
}
