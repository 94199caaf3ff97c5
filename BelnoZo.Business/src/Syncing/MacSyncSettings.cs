using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BelnoZo.Business.Syncing
{
    /// <summary>
    /// Written from its callers (SyncSettingsFactory on Unix/Mac): the Mac counterpart of WinSyncSettings, with
    /// Unison beside the program in its Synchronizer folder (no .exe there).
    /// </summary>
    public class MacSyncSettings : ISyncSettings
    {
        public string ProgFilesDir => Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + Path.DirectorySeparatorChar;

        public string UnisonExe => Path.Combine(ProgFilesDir, "Synchronizer", "unison-2.48.3");

        public ProcessPriorityClass Priority => ProcessPriorityClass.BelowNormal;
    }
}
