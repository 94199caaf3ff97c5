using System;

namespace Logging
{
    /// <summary>
    /// Bit values: All is 0x3F, while Off is 0xFF and so also has every level bit set.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        Debug = 0x01,
        Info = 0x02,
        Warn = 0x04,
        Error = 0x08,
        Fatal = 0x10,
        Trace = 0x20,
        All = Debug | Info | Warn | Error | Fatal | Trace,
        Off = 0xFF,
        // The name the business layer's settings (065) use.
        INFO = Info,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        ALL = All, DEBUG = Debug, ERROR = Error, FATAL = Fatal, OFF = Off, WARN = Warn
    }
}
