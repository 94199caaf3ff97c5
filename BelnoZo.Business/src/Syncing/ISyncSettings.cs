/*
 * Read-only sync settings: the program files directory, the unison executable, and the process
 * priority class.
 */
using System.Diagnostics;

namespace BelnoZo.Business.Syncing
{
    public interface ISyncSettings
    {
        string ProgFilesDir
        {
            get;
        }

        string UnisonExe
        {
            get;
        }

        ProcessPriorityClass Priority
        {
            get;
        }
    }
}
