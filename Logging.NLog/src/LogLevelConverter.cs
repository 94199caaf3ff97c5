using System;
using System.Collections.Generic;
using System.Linq;

namespace Logging.NLog
{
    public static class LogLevelConverter
    {
        /// <summary>
        /// Converts a NLogger Level to NLog level.
        /// if exact a range will be created, see, <see cref="ToMaxNLogLevel(LogLevel)"/> and <see cref="ToMinNLogLevel(LogLevel)"/> for better implementation
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static IEnumerable<global::NLog.LogLevel> ToNLogLevel(LogLevel level)
        {
            // Each single level maps to a one-element list. All and any unlisted value map to
            // NLog's AllLevels, and Nix maps to Off.
            switch (level)
            {
                case LogLevel.Debug:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Debug };
                case LogLevel.Info:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Info };
                case LogLevel.Warn:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Warn };
                case LogLevel.Error:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Error };
                case LogLevel.Fatal:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Fatal };
                case LogLevel.Trace:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Trace };
                case LogLevel.All:
                    return global::NLog.LogLevel.AllLevels;
                case LogLevel.Off:
                    return new List<global::NLog.LogLevel>() { global::NLog.LogLevel.Off };
                default:
                    return global::NLog.LogLevel.AllLevels;
            }
        }

        /// <summary>
        /// Converts from NLogger Level to NLog Level the lowest value
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static global::NLog.LogLevel ToMinNLogLevel(LogLevel level)
        {
            // For a single level the min and the max are that level itself; they only differ for
            // All and unlisted values.
            return GetMinLevel(ToNLogLevel(level));
        }
        /// <summary>
        /// Converts from NLogger Level to NLog Level the highest value 
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static global::NLog.LogLevel ToMaxNLogLevel(LogLevel level)
        {
            return GetMaxLevel(ToNLogLevel(level));
        }

        /// <summary>
        /// Iterates over NLog Levels takes the lowest value
        /// </summary>
        /// <param name="levels"></param>
        /// <returns></returns>
        public static global::NLog.LogLevel GetMinLevel(IEnumerable<global::NLog.LogLevel> levels)
        {
            // Off is tested after Fatal, so Off only wins when no logging level is present.
            // Example: {Debug, Warn} gives Debug. A set with none of these
            // levels returns Fatal, and a null set throws ArgumentNullException from Contains.
            if (levels.Contains(global::NLog.LogLevel.Trace))
            {
                return global::NLog.LogLevel.Trace;
            }
            else if (levels.Contains(global::NLog.LogLevel.Debug))
            {
                return global::NLog.LogLevel.Debug;
            }
            else if (levels.Contains(global::NLog.LogLevel.Info))
            {
                return global::NLog.LogLevel.Info;
            }
            else if (levels.Contains(global::NLog.LogLevel.Warn))
            {
                return global::NLog.LogLevel.Warn;
            }
            else if (levels.Contains(global::NLog.LogLevel.Error))
            {
                return global::NLog.LogLevel.Error;
            }
            else if (levels.Contains(global::NLog.LogLevel.Fatal))
            {
                return global::NLog.LogLevel.Fatal;
            }
            else if (levels.Contains(global::NLog.LogLevel.Off))
            {
                return global::NLog.LogLevel.Off;
            }
            return global::NLog.LogLevel.Fatal;
        }

        /// <summary>
        /// Iterate over NLog Levels takes the higest value
        /// </summary>
        /// <param name="levels"></param>
        /// <returns></returns>
        public static global::NLog.LogLevel GetMaxLevel(IEnumerable<global::NLog.LogLevel> levels)
        {
            // Tested from Fatal downwards, so Off only wins when no logging level is present.
            // Example: {Debug, Warn} gives Warn. An empty set returns Off.
            if (levels.Contains(global::NLog.LogLevel.Fatal))
            {
                return global::NLog.LogLevel.Fatal;
            }
            else if (levels.Contains(global::NLog.LogLevel.Error))
            {
                return global::NLog.LogLevel.Error;
            }
            else if (levels.Contains(global::NLog.LogLevel.Warn))
            {
                return global::NLog.LogLevel.Warn;
            }
            else if (levels.Contains(global::NLog.LogLevel.Info))
            {
                return global::NLog.LogLevel.Info;
            }
            else if (levels.Contains(global::NLog.LogLevel.Debug))
            {
                return global::NLog.LogLevel.Debug;
            }
            else if (levels.Contains(global::NLog.LogLevel.Trace))
            {
                return global::NLog.LogLevel.Trace;
            }
            else if (levels.Contains(global::NLog.LogLevel.Off))
            {
                return global::NLog.LogLevel.Off;
            }
            return global::NLog.LogLevel.Off;
        }
    }
}
