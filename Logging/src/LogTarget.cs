/*
 * Flag targets use distinct bits, so Sync | FileSystem combines to 10.
 */
using System;

namespace Logging
{
    [Flags]
    public enum LogTarget
    {
        Application = 1,
        Sync = 2,
        Indexing = 4,
        FileSystem = 8,
        SyncProblems = 16
    }
}
