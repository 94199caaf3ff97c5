/*
 * Exception that carries a VirusScanResult, which can only be set through its constructors. The
 * four constructors cover every combination of an optional message and an optional inner
 * exception.
 */
using System;

namespace Messaging
{
    public class VirusException : Exception
    {
        public VirusScanResult Result { get; private set; }

        public VirusException(VirusScanResult result)
        {
            Result = result;
        }

        public VirusException(string message, VirusScanResult result)
            : base(message)
        {
            Result = result;
        }

        public VirusException(VirusScanResult result, Exception inner)
            : base("", inner)
        {
            Result = result;
        }

        public VirusException(string message, VirusScanResult result, Exception inner)
            : base(message, inner)
        {
            Result = result;
        }
    }
}
