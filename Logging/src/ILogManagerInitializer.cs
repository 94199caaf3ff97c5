/*
 * LogManager.Initialize calls Initialize first, then reads the factory and the class and named
 * logger functions.
 */
using System;

namespace Logging
{
    public interface ILogManagerInitializer
    {
        void Initialize();
        void InitializeClassLogger();
        INamedLogFactory GetFactory();
        Func<string, ILog> GetClassLoggerFunction();
        Func<string, ILog> GetNamedLoggerFunction();


    }
}
