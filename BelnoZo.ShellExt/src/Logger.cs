/*
 * Writes shell extension diagnostics through a log4net file appender that is configured on first
 * use. SetFileAppender deletes the log file when it is over 1 MB, points the appender at
 * Settings.ShellExtLogFile and attaches it with BasicConfigurator. Both Log overloads call
 * SetFileAppender while _FileAppender is still null. Log drops messages once the file passes about
 * 5 MB and swallows all exceptions, so logging never throws to callers.
 */
using System;
using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using System.IO;


public class Logger
{
    static readonly private ILog logger = LogManager.GetLogger(typeof(Logger));
    /// <summary>
    /// Stays null until the first Log call and then acts as the configured-once marker.
    /// </summary>
    static FileAppender _FileAppender = null;

    // SET FILE APPENDER
    static void SetFileAppender()
    {
        _FileAppender = new FileAppender();

        lock (_FileAppender)
        {
            FileInfo fiLog = new FileInfo(Settings.ShellExtLogFile);
            int i = 1;

            if (File.Exists(fiLog.FullName))
            {                           
                // 1024 * 1024 is 1048576 bytes; an oversized log is deleted so the appender starts
                // a fresh file.
                if (fiLog.Length > (1024 * 1024))
                {
                    File.Delete(fiLog.FullName);
                    fiLog.Refresh();
                }
                // fiLog is refreshed after the delete, so a removed file ends the loop.
                while (fiLog.Exists && fiLog.Length > (1024 * 1024))
                {
                    fiLog = new FileInfo(Settings.ShellExtLogFile + i);
                    i++;

                    if (File.Exists(fiLog.FullName))
                        break;

                    File.Move(Settings.ShellExtLogFile, Settings.ShellExtLogFile+i);

                    try
                    {
                        File.Move(Settings.ShellExtTimeLogFile, Settings.ShellExtTimeLogFile + i);
                    }
                    catch
                    {
                        break;
                    }
                }
            }
                    

            // All properties are set before ActivateOptions, which applies them; ImmediateFlush
            // writes each entry out at once.
            _FileAppender.ImmediateFlush = true;
            _FileAppender.AppendToFile = true;

            _FileAppender.File = fiLog.FullName;
            _FileAppender.Layout = new PatternLayout("%date{dd-MM-yyyy HH:mm:ss,fff} %5level [%2thread] %message (%logger{1}:%line)%n");
            _FileAppender.Threshold = log4net.Core.Level.Debug;
            _FileAppender.ActivateOptions();
            BasicConfigurator.Configure(_FileAppender);
        }
    }

    public static void Log(String Message, LogType pLogType)
    {
        try
        {
            if (_FileAppender == null)
            {
                SetFileAppender();
            }
            if (_FileAppender.File == null)
            {
                _FileAppender.File = Settings.ShellExtLogFile;
            }
            FileInfo fiLog = new FileInfo(_FileAppender.File);
            bool blnFile = File.Exists(fiLog.FullName);
            Int64 lngFileLen = fiLog.Length;

            // 5048576 bytes is about 4.8 MB; past that, messages are dropped without notice.
            if (blnFile & lngFileLen > 5048576L)
                return;

            // LogType values without their own case are written at Info level.
            switch (pLogType)
            {
                case LogType.Debug:
                    logger.Debug(Message);
                    break;
                case LogType.Fatal:
                    logger.Fatal(Message);
                    break;
                case LogType.Info:
                    logger.Info(Message);
                    break;
                default:
                    logger.Info(Message);
                    break;
            }
        }
        catch
        {
        }
    }

    public static void Log(object sender, Exception ex)
    {
        try
        {
            if (_FileAppender == null)
            {
                SetFileAppender();
            }
            String strMessage = "Error in " + sender.GetType().ToString();
            // Writes three entries: the sender's type at Debug, then the exception message and
            // stack trace at Fatal. A null sender or ex throws into the empty catch.
            Log("Error in " + sender.GetType().ToString(), LogType.Debug);
            Log(ex.Message, LogType.Fatal);
            Log(ex.StackTrace, LogType.Fatal);
        }
        catch
        {
        }
    }
}
