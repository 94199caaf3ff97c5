using System;
using System.IO;
using System.Collections.Generic;
using Utilities.Threading;
using log4net;

namespace Utilities
{
    public class Temp
    {
        #region Private Members
        private static readonly ILog log = LogManager.GetLogger(typeof(Temp));
        #endregion

        #region Public Methods
        /// <summary>
        /// Cleans up all empty temp files
        /// </summary>
        public static void cleanTempFiles()
        {
            // The busy flag is a plain static bool with no lock, so two threads that read it
            // together can both run the scan; a second call made while a scan is running returns
            // at once and does nothing.
            if (_bBusy) { return; }

            _bBusy = true;
            int FilesDeleted = 0;
            try
            {
                // Get List of all files in the temp folder
                List<string> lstFiles = new List<string>();
                lstFiles.AddRange(Directory.GetFiles(Path.GetTempPath()));
                int imax = lstFiles.Count;
                if (imax == 0) { return; }

                // The loop walks the list from the end down to zero; the list itself is never
                // changed, so the order only decides which file is checked first.
                for (int i = imax - 1; i >= 0; i--)
                {
                    try
                    {
                        FileInfo objInfo = new FileInfo(lstFiles[i]);
                        // Only files of zero length are deleted; a file that is deleted or locked
                        // after the listing throws, and the inner catch skips it.
                        if (objInfo.Length == 0)
                        {
                            File.Delete(lstFiles[i]);
                            FilesDeleted++;
                        }
                    }
                    catch (Exception) { ;} // If you cannot access the file, forget it
                }
            }
            catch (Exception) { ;} // If you cannot access the temp folder, forget it

            finally
            {
                // The finally block always logs the count and clears the flag, even on the early
                // return for an empty folder, so a failed scan never leaves the flag set.
                log.Info(string.Format("Cleaned up {0} empty temp files", FilesDeleted));
                _bBusy = false;
            }
        }

        /// <summary>
        /// Cleans up all empty temp files. Spawns a background thread that checks all the temp files.
        /// </summary>
        public static void cleanTempFilesAsync()
        {
            DelegateWorker<object, bool, object> objDelegateWorker = new DelegateWorker<object, bool, object>();
            objDelegateWorker.RunAsync(cleanTempFiles, null);
        }

        /// <summary>
        /// Cleans up all empty temp files
        /// </summary>
        private static bool cleanTempFiles(object pNotUsed)
        {
            cleanTempFiles();
            return true;
        }
        #endregion

        #region Static Members
        private static bool _bBusy = false;
        #endregion
    }
}
