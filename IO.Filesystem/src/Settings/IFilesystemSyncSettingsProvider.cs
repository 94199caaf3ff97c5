/*
 * Exposes read-only sync settings: two strings and a process priority class.
 */
using System.Diagnostics;

namespace IO.Filesystem.Settings
{
    public interface IFilesystemSyncSettingsProvider
    {
        string ProgFilesDir { get; }
        string UnisonExe { get; }
        ProcessPriorityClass Priority { get; }
    }
}
