/*
 * Describes a sync process launch: create and cleanup, Exe, Args and EnvVars for the command, and
 * a bool child-process check for a process ID.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.Syncing
{
    public interface ISyncScriptBuilder
    {
        void create();

        bool getChildProcesses(Int32 pid);

        void cleanup();

        Dictionary<string, string> EnvVars
        {
            get;
        }

        string Exe
        {
            get;
        }

        string Args
        {
            get;
        }
    }
}
