/*
 * Writes the log4net events held in the appender named "MemoryAppender" to a text file, and
 * rotates that file once it grows too large. initSettings sets limits that every later call
 * shares. DumpInternalCacheToLogFile moves to the main switcher's thread, formats the newest
 * events as tab-separated lines, appends them to the file and then clears the buffer. createBackup
 * shifts the numbered copies before an oversized file is replaced.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Core;
using Utilities.Threading;
using System.Reflection;
using Utilities.ErrorReporting;

namespace Utilities.Windows
{
    public class CurrentMemoryLogger
    {
        private static ILog log = LogManager.GetLogger(typeof(CurrentMemoryLogger));

        /// <summary>
        /// Defaults until initSettings runs: 9 numbered backups, the newest 1000 events per dump,
        /// and rotation once the file exceeds 1,000,000 bytes.
        /// </summary>
        private static int _intLogBackups = 9;
        private static int _intMaxLogLength = 1000;
        private static int _intMaxLogSize = 1000000;        

        public static void initSettings( int pLogBackups, int pMaxLogLength, int pMaxLogSize)
        {            
            _intLogBackups = pLogBackups;
            _intMaxLogLength = pMaxLogLength;
            _intMaxLogSize = pMaxLogSize;
        }

        /// <summary>
        /// Returns the first appender whose name is exactly "MemoryAppender", or null. With null,
        /// clearing and dumping do nothing.
        /// </summary>
        private static MemoryAppender GetCurrentMemoryAppender()
        {
            foreach (IAppender oItem in log.Logger.Repository.GetAppenders())
            {
                if (oItem != null)
                {
                    if (oItem.Name == "MemoryAppender")
                    {
                        return (MemoryAppender)oItem;
                    }
                }
            }
            return null;
        }


        public static void ClearInternalCache()
        {
            MemoryAppender oMemoryAppender = GetCurrentMemoryAppender();
            if( oMemoryAppender != null) {
                oMemoryAppender.Clear();
            }
        }

        public static void DumpInternalCacheToLogFile(string pLogFileName)
        {
            
            

            TypeSafeAsyncThreadSwitcher<string> oSwitcher = new TypeSafeAsyncThreadSwitcher<string>(ThreadSwitcherFactory.MainSwitcher);
            // Off the main switcher's thread, the call is queued to run there with the same file
            // name and returns at once, so the file is written after this call returns.
            if (oSwitcher.SwitchRequired)
            {
                oSwitcher.runAsync(DumpInternalCacheToLogFile, pLogFileName);
                return;
            }

            

            try
            {
                MemoryAppender oMemoryAppender = GetCurrentMemoryAppender();
                //0 to flush
                if ( oMemoryAppender != null && oMemoryAppender.GetEvents().Length >= 0)
                {
                    StringBuilder oStrBuilder = new StringBuilder();
                    int ctr = 0;
                    int totalEvents  = oMemoryAppender.GetEvents().Length;
                    // Only the newest events are written. With 1500 buffered and a limit of 1000,
                    // ctr starts at 500 and events 500 to 1499 are written.
                    if(totalEvents > _intMaxLogLength )
                        ctr = totalEvents - _intMaxLogLength;

                    for (; ctr < totalEvents; ctr++)
                    {
                        LoggingEvent oEvent = oMemoryAppender.GetEvents()[ctr];
                        oStrBuilder.Append(oEvent.TimeStamp);
                        oStrBuilder.Append("\t");
                        oStrBuilder.Append(oEvent.Level.DisplayName);
                        oStrBuilder.Append("\t");
                        oStrBuilder.Append(oEvent.LoggerName);
                        oStrBuilder.Append("\t");
                        oStrBuilder.Append(oEvent.ThreadName);
                        oStrBuilder.Append("\t");
                        oStrBuilder.Append(oEvent.RenderedMessage);                        
                        oStrBuilder.Append("\t");
                        oStrBuilder.Append(Environment.NewLine);

                        
                    }

                    if (File.Exists(pLogFileName))
                    {

                        FileInfo oInfo = new FileInfo(pLogFileName);

                        // The size is checked before appending, so the file can pass the limit by
                        // one batch and is rotated on the following dump.
                        if (oInfo.Length > _intMaxLogSize)
                        {
                            createBackup(pLogFileName);
                        }                        
                    }

                    using (StreamWriter oStreamWriter = new StreamWriter(pLogFileName, true))
                    {
                        oStreamWriter.Write(oStrBuilder.ToString());
                        oStreamWriter.Close();
                        oStreamWriter.Dispose();
                    }
                    // Clearing also drops the older events skipped by the limit.
                    oMemoryAppender.Clear();
                }
            }
            catch (IOException ex)
            {
                // Failures are reported, not thrown, so a timer tick or shutdown calling this does
                // not fail. When writing fails, the buffer is not cleared.
                ErrorReporter.report(LogCode.ERROR_WRITING_MEMORY_TO_FILE,
                                        "Unable to write log to file", ex);
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.ERROR_WRITING_MEMORY_TO_FILE,
                                        "Unable to write log to file", ex);
            }
        }

        private static void createBackup(string pLogFile)
        {

            if (File.Exists(pLogFile + "." + _intLogBackups))
            {
                File.Delete(pLogFile + "." + _intLogBackups);
            }

            // Counting down frees each target name before it is used. With 9 backups, .9 is
            // deleted, .8 becomes .9, and so on until .1 becomes .2; then the live file becomes
            // .1.
            for (int i = _intLogBackups - 1; i > 0; i--)
            {
                if (File.Exists(pLogFile + "." + i))
                {
                    File.Move(pLogFile + "." + i, (pLogFile + "." + (i + 1)));
                }                
            }

            File.Move(pLogFile, pLogFile + ".1");
        }
    }
}
