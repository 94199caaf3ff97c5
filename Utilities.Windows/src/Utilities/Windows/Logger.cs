/*
 * Sets up buffered log4net logging. init registers an in-memory appender for Debug and above,
 * passes the backup, length and size settings to CurrentMemoryLogger, and starts a timer whose
 * ticks write the buffer to _strLogFile. shutDown stops the timer and writes the buffer one last
 * time.
 */
using log4net.Appender;
using log4net.Config;
using System.Timers;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net;
using Utilities.Interfaces;
using ILogger = Utilities.Interfaces.ILogger;

namespace Utilities.Windows
{
    public class Logger : Utilities.Logger, ILogger
    {
        /// <summary>
        /// The interval is 20000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread,
        /// and the dump moves itself to the main switcher's thread when needed.
        /// </summary>
        private static Timer _tmrLog4NetMemoryCollector = new System.Timers.Timer(20000);        

        private static void memoryLoggingCollector_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CurrentMemoryLogger.DumpInternalCacheToLogFile(_strLogFile);
        }

        void ILogger.init()
        {
            MemoryAppender oAppender = new MemoryAppender();
            oAppender.Threshold = Level.Debug;
            // CurrentMemoryLogger finds the buffer by this exact name.
            oAppender.Name = "MemoryAppender";
            BasicConfigurator.Configure(oAppender);

            CurrentMemoryLogger.initSettings(_intLogBackups, _intMaxLogLength, _intMaxLogSize);

            _tmrLog4NetMemoryCollector.Start();
            _tmrLog4NetMemoryCollector.Elapsed += new ElapsedEventHandler(memoryLoggingCollector_Elapsed);           
        
        }

        void ILogger.shutDown()
        {
            // A new delegate to the same static method compares equal, so this removes the handler
            // added in init.
            _tmrLog4NetMemoryCollector.Elapsed -= new ElapsedEventHandler(memoryLoggingCollector_Elapsed);
            _tmrLog4NetMemoryCollector.Stop();
            
            CurrentMemoryLogger.DumpInternalCacheToLogFile(_strLogFile);

            
        }

        /// <summary>Writes the events buffered so far to the log file now, as the timer does every 20 seconds.</summary>
        void ILogger.dump()
        {
            CurrentMemoryLogger.DumpInternalCacheToLogFile(_strLogFile);
        }             
    }
}
