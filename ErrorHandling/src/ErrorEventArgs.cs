/*
 * Holds the details of an error raised as an event: a numeric code, an optional message and
 * exception, and where in the source the error was raised. Each of the four constructors takes the
 * code plus a different mix of message and exception. When the caller omits them, the compiler
 * fills in the line, file path and member name from the call site. Properties are set only in
 * constructors, so an instance does not change after creation. ToString joins everything into one
 * bracketed line.
 */
using System;
using System.Runtime.CompilerServices;

namespace ErrorHandling
{
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null when the chosen constructor takes no exception; ToString then prints an empty
        /// [Ex:] section.
        /// </summary>
        public Exception Ex 
        { 
            get;
            private set;
        }

        public int Code 
        { 
            get; 
            private set; 
        } = -1;

        public int Line 
        { 
            get; 
            private set; 
        }

        public string File 
        { 
            get; 
            private set; 
        }

        public string Caller 
        { 
            get; 
            private set; 
        }

        public string Message 
        { 
            // Starts as an empty string, so the overloads without a message leave it as "" rather
            // than null.
            get; 
            private set; 
        } = ""; 

        public ErrorEventArgs(int code,
                              [CallerLineNumber] int line=0,
                              [CallerFilePath] string file="unknown",
                              [CallerMemberName] string caller="unknown")
        {
            Code = code;
            Line = line;
            File = file;
            Caller = caller;
        }

        public ErrorEventArgs(int code,
                              string message,
                              [CallerLineNumber] int line=0,
                              [CallerFilePath] string file="unknown",
                              [CallerMemberName] string caller="unknown")
        {
            Message = message;
            Code = code;
            Line = line;
            File = file;
            Caller = caller;
        }

        public ErrorEventArgs(int code,
                              Exception ex,
                              [CallerLineNumber] int line=0,
                              [CallerFilePath] string file="unknown",
                              [CallerMemberName] string caller="unknown")
        {
            Ex = ex;
            Code = code;
            Line = line;
            File = file;
            Caller = caller;
        }

        public ErrorEventArgs(int code,
                              string message,
                              Exception ex,
                              [CallerLineNumber] int line=0,
                              [CallerFilePath] string file="unknown",
                              [CallerMemberName] string caller="unknown")
        {
            Message = message;
            Ex = ex;
            Code = code;
            Line = line;
            File = file;
            Caller = caller;
        }

        public override string ToString()
        {
            // For code 5, message "disk full" and no exception, this gives "Error [Code:5]
            // [Message:disk full] [Caller: Save::40] [File:<path>] [Ex:]".
            return string.Format("Error [Code:{0}] [Message:{1}] ", Code, Message) +
            string.Format("[Caller: {0}::{1}] [File:{2}] ", Caller, Line, File) +
            "[Ex:" + (Ex != null ? Ex.ToString() : "") + "]";
        }
    }
}
