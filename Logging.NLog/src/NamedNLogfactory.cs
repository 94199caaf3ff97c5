/*
 * Builds a new NamedTextNLog or NamedDedicatedTextNLog on every call, without caching, each
 * wrapping the NLog logger fetched under the name it is given. Because that logger name equals
 * LogName, the rule a dedicated log adds on activation matches its own logger. The id and
 * separator overloads only compose the name and delegate to the location overloads.
 */
namespace Logging.NLog
{
    public class NamedNLogfactory : INamedLogFactory
    {
        #region private vars
        //for lock
        private readonly object syncRoot = new object();

        #endregion private vars

        #region public methodes


        public INamedTextLog CreateNamedTextLog(string name, string fullFileName)
        {
            // The lock belongs to this factory instance and serializes construction through it;
            // building a dedicated log may activate it and edit the global configuration.
            lock(syncRoot)
            {
                return new NamedTextNLog(name, fullFileName, global::NLog.LogManager.GetLogger(name));
            }
        }

        public INamedTextLog CreateNamedTextLog(string name, string location, string fileName)
        {
            lock (syncRoot)
            {
                return new NamedTextNLog(name, location, fileName, global::NLog.LogManager.GetLogger(name));
            }
        }

        public INamedTextLog CreateNamedTextLog(string name, string id, string location, string fileName)
        {
            return CreateNamedTextLog(name + id, location, fileName);
        }

        public INamedTextLog CreateNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            return CreateNamedTextLog(string.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }

        /// <summary>
        /// This overload yields an inactive dedicated log, while the location overload below yields
        /// an active one, because of which NamedDedicatedTextNLog constructor each call binds to.
        /// </summary>
        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string fullFileName)
        {
            lock (syncRoot)
            {
                return new NamedDedicatedTextNLog(name, fullFileName, global::NLog.LogManager.GetLogger(name));
            }
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string location, string fileName)
        {
            lock (syncRoot)
            {
                return new NamedDedicatedTextNLog(name, location, fileName, global::NLog.LogManager.GetLogger(name));
            }
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(name + id, location, fileName);
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(string.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }

        #endregion public methodes
    }
}
