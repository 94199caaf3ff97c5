/*
 * Named log that records the directory and file name it belongs to. It adds no NLog target or rule
 * itself, so where its events go depends on the configuration.
 */
using System;
using NLog;
using System.IO;

namespace Logging.NLog
{
    public class NamedTextNLog : NamedNLog, INamedTextLog
    {
        #region constructors

        /// <summary>
        /// constructor consumes fullFileName
        /// </summary>
        /// <param name="fullFileName"></param>
        public NamedTextNLog(string name, string fullFileName,  global::NLog.Logger log) : base(name, log)
        {
            this.FileName = Path.GetFileName(fullFileName);
            this.Location= Path.GetDirectoryName(fullFileName);
            // Unlike the dedicated log, a bare file name keeps an empty Location: "app.log" gives
            // Location "" and FileName "app.log", while "logs/app.log" on a '/' system gives
            // Location "logs/".
            if (Location.Length > 0 && !Location.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                Location = Location + Path.DirectorySeparatorChar.ToString();
            }
        }
        /// <summary>
        /// constructor consumes location and filename
        /// </summary>
        /// <param name="location"></param>
        /// <param name="fileName"></param>
        public NamedTextNLog(string name, string location, string fileName, global::NLog.Logger log) : base(name, log)
        {
            // The separator is appended only when missing, so "logs" and "logs/" both become
            // "logs/" on a '/' system.
            if (!location.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                location = location + Path.DirectorySeparatorChar.ToString();
            }
            this.Location = location;
            this.FileName = fileName;
        }
        #endregion constructors

        #region public fields

        public string Location { get; private set; }
        public string FileName { get; private set; }

        #endregion public fields

        #region private fields
        public bool disposed = false;

        #endregion private fields

        #region Dispose prevention
        ~NamedTextNLog()

        {
            Dispose(false);
        }

        /// <summary>
        /// Sets its own flag, then lets NamedNLog and NLog run theirs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion Dispose prevention
    }
}
