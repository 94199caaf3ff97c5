using System;
using System.IO;
using System.Threading;
using Logging;

namespace BelnoZo.Business.Syncing
{
   
    /// <summary>
    /// Per-folder text log with timestamped rotation. When no sync is required it writes no file
    /// and forwards lines to the class logger.
    /// </summary>
    public class SyncLog
    {
        #region vars

        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncLog));

        private int _lArchiveSize;
        private String _strLogFileName;
        private FileStream _objFileStream;
        private StreamWriter _objStreamWriter;
        private readonly bool _bSyncRequired;
        #endregion vars

        #region ctor

        public SyncLog(string pLogFileName, string pName, bool pSyncRequired)
        {
            _bSyncRequired = pSyncRequired;
            // The archive count is read once per log. A value of zero or less makes the trim step
            // delete nothing.
            _lArchiveSize = Settings.NumberOfSyncArchives;

            //start a logging filestream to the desired file ( so should be application datadir, workspacename subfolder, sync.log )
            
            if (_bSyncRequired)
            {
                _strLogFileName = pLogFileName;

                //when a log file was newly created and has a size of 0, don't archive it ( or loose original 0 byte file )
                if (File.Exists(_strLogFileName) && new FileInfo(_strLogFileName).Length>0)
                {
                    archive();//take care of the archiving
                }
                else
                {
                    // Append on a missing or empty file creates it without losing earlier
                    // zero-byte content.
                    open(FileMode.Append);
                }
            }
        }

        #endregion ctor

        #region properties

        public String LogFilename
        {
            get { return _strLogFileName; }
           
        }

        #endregion properties
        #region methods

        public void writeLine(string pLine)
        {
            if (_bSyncRequired && _objStreamWriter != null)
            {
                // The writer object itself is the lock, shared by the stdout and stderr reader
                // threads. After 5 s the line goes to the class logger instead of blocking the
                // reader.
                if (Monitor.TryEnter(_objStreamWriter, 5000))
                {
                    try
                    {
                        _objStreamWriter.WriteLine(pLine);
                    }
                    catch (ObjectDisposedException)
                    {
                        
                        
                    }
                    catch (Exception e)
                    {
                        log.Error("Failed to write to SyncLog.", e);
                    }
                    finally
                    {
                        Monitor.Exit(_objStreamWriter);
                    }
                }
                else
                {
                    log.Error(String.Format("Failed to get a lock to write to SyncLog {0}:", LogFilename));
                    log.Error(pLine);
                }
            }
            else
            {
                log.Info(pLine);
            }
        }

        public void close()
        {
            try
            {
                if (_objStreamWriter !=null)
                {
                    // Closing the writer also closes the stream it wraps. The explicit close of
                    // the stream is kept for the case where it was opened without a writer.
                    _objStreamWriter.Close();
                    if (_objFileStream != null) 
                        _objFileStream.Close();
                }
            }
            catch(Exception){}
        }
        /// <summary>
        /// Moves the current log to an archive, datetime notation
        /// Deletes logfiles beyond the archive size
        /// </summary>
        public void archive()
        {       
            //close current stream (so we can move the currentLogFile)
            close();
            try
            {

                //move the log
                String lArchiveName = _strLogFileName;
                String lTimestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                String lExt = Path.GetExtension(_strLogFileName);

                // The timestamp goes before the extension. For example, "unison.Docs.log" becomes
                // "unison.Docs.20240101120000.log". Replace changes every ".log" in the path, not
                // only the last one.
                lArchiveName = lArchiveName.Replace(lExt, "." + lTimestamp + lExt);

                // Copy then truncate keeps the live file in place, so the name stays the same. A
                // second archive in the same second makes Copy throw, which leaves the log closed.
                File.Copy(_strLogFileName, lArchiveName);
                open(FileMode.Truncate);

                //delete all logfiles of this sync beyond the LOG_DEPTH
                    String[] lFiles = Directory.GetFiles(Path.GetDirectoryName(_strLogFileName), Path.GetFileNameWithoutExtension(_strLogFileName) + ".*" + lExt, SearchOption.TopDirectoryOnly);
                    // Fixed-width yyyyMMddHHmmss stamps sort in time order alphabetically, so the
                    // oldest come first. For example, with 7 files and an archive size of 5, the
                    // first 2 are deleted.
                    Array.Sort(lFiles);//sorts alphabetically//should be sorted by date now

                    int lLastIndex = lFiles.Length - _lArchiveSize;

                if (lLastIndex > 0)
                {
                    for (int i = 0; i < lLastIndex; i++)
                    {
                        try
                        {
                            File.Delete(lFiles[i]);
                        }
                        catch (Exception) {}
                    }
                }
            }
            catch (Exception) {}
                
        }

        /// <summary>
        /// General method to (re)create a FileStream and StreamWriter with given mode and logfile
        /// </summary>
        private void open(FileMode pMode)
        {
            // ReadWrite sharing lets other readers open the log while it is being written.
            // AutoFlush makes each line visible immediately.
            _objFileStream = new FileStream(_strLogFileName, pMode, FileAccess.Write, FileShare.ReadWrite);
            _objStreamWriter = new StreamWriter(_objFileStream);
            _objStreamWriter.AutoFlush = true;
        }

        #endregion methods
    }
}
