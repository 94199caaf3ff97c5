/*
 * Holds the log tag for this library and its numeric log codes, with the watcher codes grouped
 * from 2000 upward.
 */
namespace IO.filesystem.unix
{
    public static class Log
    {
		public static readonly string TAG = "FilesystemUnix";
	}
    
    public enum LogCode
    {
		Success = 0,
		
		FileSystemWatcher = 2000,
		FSW_FailedToStart = 2001,
		FSW_BufferOverflow = 2002,
		FSW_TimerFailed = 2003,
		FSW_Factory = 2004,
		FSW_Crashed = 2005
    }
}
