/*
 * Supplies LogManager.ClassLoggerSetup with a setup step that does nothing and a function that
 * builds a DebugLog per class name.
 */
using System;

namespace Logging.Debug
{
    public class DebugManagerClassLogInitializer : ILogManagerClassLogInitializer
    {
        public void InitClassLogger()
        {
        }

        public Func<string, ILog> GetDefaultClassLoggerFunction()
        {
            return (className) => new DebugLog(className);
        }
    }
}
