/*
 * Writes diagnostic text to standard error, one line per call, and the exception overload adds the
 * innermost exception's message and stack trace.
 */
using System;
using System.IO;

namespace SSLTunnel
{
    public class Log
    {
        public static void debug(string s)
        {
            byte[] message = System.Text.Encoding.ASCII.GetBytes(s + "\n");
            Stream stdout = Console.OpenStandardError();
            stdout.Write(message, 0, message.Length);
        }

		public static void debug(String pMsg, Exception pEx)
		{
			debug(pMsg);
			while (pEx.InnerException != null) pEx = pEx.InnerException;
			// By now pEx is the deepest inner exception, so the outer wrappers' messages are never
			// written.
			debug(pEx.Message);
			debug(pEx.StackTrace);
		}
    }
}
