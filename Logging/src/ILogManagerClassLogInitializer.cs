/*
 * Contract for LogManager.ClassLoggerSetup, which runs InitClassLogger and then stores the
 * returned class logger function.
 */
using System;

namespace Logging
{
    public interface ILogManagerClassLogInitializer
    {
        void InitClassLogger();
        Func<string, ILog> GetDefaultClassLoggerFunction();
    }
}
