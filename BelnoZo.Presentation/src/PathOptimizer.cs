using System;
using System.Collections.Generic;
using System.Linq;
using SyncLib.DB.Models;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Written from its caller (SyncTask, which hands the sync job the paths to sync), after the rule of the older
    /// engine's optimizer (090): each path once, and a path under another listed path left out, since syncing the
    /// folder covers it.
    /// </summary>
    public static class PathOptimizer
    {
        public static List<string> optimizePaths(List<Event> pEvents)
        {
            List<string> lstPaths = pEvents.Where(e => e != null).Select(e => e.Path.Replace('\\', '/').TrimEnd('/'))
                .Distinct().OrderBy(p => p, StringComparer.Ordinal).ToList();
            var lstResult = new List<string>();
            foreach (string strPath in lstPaths)
            {
                if (!lstResult.Any(strDir => strDir == "" || strPath.StartsWith(strDir + "/", StringComparison.Ordinal)))
                    lstResult.Add(strPath);
            }
            return lstResult;
        }
    }
}
