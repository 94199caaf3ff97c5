/*
 * Holds process-wide logger state in static fields. Initialize fills the named factory and both
 * logger functions from an ILogManagerInitializer, and ClassLoggerSetup can replace the class
 * logger function. The getters only invoke whichever function is stored, so they return null until
 * one is set. Each setup method runs its body only on its first completed call, guarded by its own
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logging
{
    public static class LogManager
    {
        static Func<string, ILog> classLoggerFunc;
        static Func<string, ILog> namedLoggerFunc;

        public static bool Initialized { get; private set; } = false;
        public static INamedLogFactory NamedFactory { get; private set; }

        public static void Initialize(ILogManagerInitializer initializer)
        {
            if (Initialized) return;
            initializer.Initialize();
            NamedFactory = initializer.GetFactory();
            classLoggerFunc = initializer.GetClassLoggerFunction();
            namedLoggerFunc = initializer.GetNamedLoggerFunction();

            Initialized = true;
        }

        static bool classLoggerInitialized = false;
        /// <summary>
        /// Whichever of this and Initialize runs later decides the class logger function, since
        /// both assign classLoggerFunc.
        /// </summary>
        public static void ClassLoggerSetup(ILogManagerClassLogInitializer startup)
        {
            if (classLoggerInitialized) return;
            startup.InitClassLogger();
            classLoggerFunc = startup.GetDefaultClassLoggerFunction();
            classLoggerInitialized = true;
        }


        public static ILog GetClassLogger(string className)
        {
            // Example: GetClassLogger("Order") invokes the function with "Class-Order".
            return classLoggerFunc?.Invoke("Class-" + className);
        }

        public static ILog GetClassLogger(Type classType)
        {
            // Uses the namespace-qualified name, so typeof(Logging.LogManager) yields
            // "Class-Logging.LogManager".
            return GetClassLogger(classType.FullName);
        }

        public static ILog GetNamedLogger(string LoggerName)
        {
            return namedLoggerFunc?.Invoke(LoggerName);
        }

        public static LogGroup GetNamedLoggers(params string[] logNames)
        {
            return GetNamedLoggers(logNames.ToList());
        }

        public static LogGroup GetNamedLoggers(List<string> logNames)
        {
            LogGroup r = new LogGroup();
            foreach (var by in logNames)
            {
                // Entries can be null when no named logger function is set.
                r.Add(by, GetNamedLogger(by));
            }

            return r;
        }
    }
}
