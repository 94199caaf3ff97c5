/*
 * Windows settings: the Unison executable lives in a `Synchronizer` folder beside the running
 * assembly, and the process runs at below-normal priority.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BelnoZo.Business.Syncing
{
    public class WinSyncSettings : ISyncSettings
    {
        public string ProgFilesDir
        {
            get
            {
                // Uses the folder of the executing assembly. The trailing separator lets
                // `UnisonExe` append its relative path directly.
                var parentDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                return parentDir + Path.DirectorySeparatorChar;
            }
        }

        public string UnisonExe => ProgFilesDir + @"Synchronizer\unison-2.48.3.exe";

        public ProcessPriorityClass Priority => ProcessPriorityClass.BelowNormal;
    }
}
