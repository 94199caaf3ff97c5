/*
 * Maps log events to fixed integer codes, with zero for success.
 */
namespace IO.filesystem.unix.mac
{
    public enum LogCode : int
    {
        Success = 0,
        /// <summary>
        /// Starts the 2000 block that holds the FSW_ codes.
        /// </summary>
        FileSystemWatcher = 2000,
        FSW_FailedToStart = 2001,
        FSW_BufferOverflow = 2002,
        FSW_TimerFailed = 2003,
        FSW_Factory = 2004,
        FSW_Crashed = 2005
    }
}
