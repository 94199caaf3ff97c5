using System;
using System.Diagnostics;
using IO.Filesystem.Settings;

namespace IO.filesystem.windows.Settings
{
    /// <summary>
    /// Windows filesystem sync settings: the sync program (unison.exe) ships in the program folder.
    /// </summary>
    public class WindowsFilesystemSyncSettings : IFilesystemSyncSettingsProvider
    {
        public string ProgFilesDir => AppDomain.CurrentDomain.BaseDirectory;

        public string UnisonExe => System.IO.Path.Combine(ProgFilesDir, "unison.exe");

        public ProcessPriorityClass Priority => ProcessPriorityClass.BelowNormal;
    }
}
