/*
 * Wires LogManager.Initialize to DebugLog: both logger functions build a DebugLog from the given
 * name, and both setup methods do nothing.
 */
using System;

namespace Logging.Debug
{
    public class DebugManagerInitializer : ILogManagerInitializer
    {
        public Func<string, ILog> GetClassLoggerFunction()
        {
            return className =>  new DebugLog(className);
        }

        public INamedLogFactory GetFactory()
        {
            // Returns null, so LogManager.NamedFactory is null after initializing with this class.
            return null;
        }

        public Func<string, ILog> GetNamedLoggerFunction()
        {
            return className => new DebugLog(className);
        }

        public void Initialize()
        {
        }

        public void InitializeClassLogger()
        {
        }
    }
}
