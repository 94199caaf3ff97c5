using log4net;
using Utilities.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Redirects all static logging calls to the concrete ILogger implementation
    /// </summary>
    public class Logger : UtilitiesAbstractFactory<ILogger>
    {
        #region Private Members
        protected static string _strLogFile;
        protected static int _intLogBackups;
        protected static int _intMaxLogLength;
        protected static int _intMaxLogSize;
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes log configurations (generally from a config file or class)
        /// </summary>
        /// <param name="pLogFile"> </param>
        /// <param name="pLogBackups"> </param>
        /// <param name="pMaxLogLength"> </param>
        /// <param name="pMaxLogSize"> </param>
        public static void init(string pLogFile, int pLogBackups, int pMaxLogLength, int pMaxLogSize)
        {
            _strLogFile = pLogFile;
            _intLogBackups = pLogBackups;
            _intMaxLogLength = pMaxLogLength;
            _intMaxLogSize = pMaxLogSize;
            ConcreteFactory.init();
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// The call is passed to the concrete logger, which may flush and close its appenders.
        /// </summary>
        public static void shutDown()
        {
            ConcreteFactory.shutDown();
        }
        #endregion
    }
}
