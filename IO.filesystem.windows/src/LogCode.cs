/*
 * Numeric log codes: zero means success, and the 2000 block covers file system watcher events,
 * with specific failures numbered upward from 2001.
 */
namespace IO.filesystem.windows
{
    public enum LogCode
    {
        Success                         = 0,

        FileSystemWatcher               = 2000,
        FSW_FailedToStart               = 2001,
        FSW_BufferOverflow              = 2002,
        FSW_TimerFailed                 = 2003,
        FSW_Factory                     = 2004,
        FSW_Crashed                     = 2005,
    }
}
