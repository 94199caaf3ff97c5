/*
 * Builds named text logs backed by NLog loggers fetched from LogManager under the log's name.
 * Plain logs are NamedTextNLog and dedicated ones are ClientNamedDedicatedTextNLog. Overloads
 * taking an id fold it into the name before delegating to the location and file overloads, so the
 * id changes the logger name, not the file.
 */
using System;
using Logging;
using global::NLog;

namespace Logging.NLog
{
    using LogManager = global::NLog.LogManager; // NLog's, not Logging's
    public class ClientNamedNLogfactory  : INamedLogFactory
    {
        public INamedTextLog CreateNamedTextLog(string name, string fullFileName)
        {
            return new NamedTextNLog(name, fullFileName, LogManager.GetLogger(name));
        }

        public INamedTextLog CreateNamedTextLog(string name, string location, string fileName)
        {
            return new NamedTextNLog(name, location, fileName, LogManager.GetLogger(name));
        }

        public INamedTextLog CreateNamedTextLog(string name, string id, string location, string fileName)
        {
            // No separator is inserted: "Job" and "42" give the name "Job42".
            return CreateNamedTextLog(name + id, location, fileName);
        }

        public INamedTextLog CreateNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            // The separator goes between name and id: "Job", '-', "42" give "Job-42".
            return CreateNamedTextLog(String.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string fullFileName)
        {
            return new ClientNamedDedicatedTextNLog(name, fullFileName, LogManager.GetLogger(name));
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string location, string fileName)
        {
            // This resolves to the four-argument constructor rather than the one with the optional
            // activate flag.
            return new ClientNamedDedicatedTextNLog(name, location, fileName, LogManager.GetLogger(name));
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(name + id, location, fileName);
        }

        public INamedDedicatedTextLog CreateDedicatedNamedTextLog(string name, char separator, string id, string location, string fileName)
        {
            return CreateDedicatedNamedTextLog(String.Format("{0}{1}{2}", name, separator, id), location, fileName);
        }
    }
}
