/*
 * Converts between LogLevel values and their upper-case text tags through two lookup tables built
 * from the same Tags array, so both directions stay paired by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logging {
    public static class LogLevelTag {
        public static readonly string[] Tags = { "ALL", "DEBUG", "INFO", "WARN", "ERROR", "TRACE", "FATAL", "OFF" };
        private static readonly Dictionary<string, LogLevel> tagLevel = new Dictionary<string, LogLevel> { { Tags[0], LogLevel.All }, { Tags[1], LogLevel.Debug }, { Tags[2], LogLevel.Info }, { Tags[3], LogLevel.Warn }, { Tags[4], LogLevel.Error }, { Tags[5], LogLevel.Trace }, { Tags[6], LogLevel.Fatal }, { Tags[7], LogLevel.Off } };
        private static readonly Dictionary<LogLevel, string> levelTag = new Dictionary<LogLevel, string> { { LogLevel.All, Tags[0] }, { LogLevel.Debug, Tags[1] }, { LogLevel.Info, Tags[2] }, { LogLevel.Warn, Tags[3] }, { LogLevel.Error, Tags[4] }, { LogLevel.Trace, Tags[5] }, { LogLevel.Fatal, Tags[6] }, { LogLevel.Off, Tags[7] } };
        public static LogLevel ToEnum(string Tag) {
            // Upper-casing the input makes matching ignore case, so "warn" gives Warn; unknown
            // tags fall back to All, and a null tag throws on ToUpper.
            if(tagLevel.ContainsKey(Tag.ToUpper())) {
                return tagLevel[Tag.ToUpper()];
            }
            return LogLevel.All;
        }

        public static string ToTag(LogLevel level) {
            if(levelTag.ContainsKey(level)) {
                return levelTag[level];
            }
            // Levels missing from the table also map to "ALL".
            return "ALL";
        }
    }
}
