using System;

namespace DaldeNor
{
    /// <summary>
    /// Error code, message and exception of one reported error.
    /// </summary>
    public class ErrorReportEventArgs : EventArgs
    {
        public ErrorReportEventArgs(int code, string message, Exception ex)
        {
            Code = code;
            Message = message;
            Ex = ex;
        }

        public int Code { get; }
        public string Message { get; }
        public Exception Ex { get; }
    }

    /// <summary>
    /// Base of classes that report their errors; every report goes to the one static ErrorReported
    /// event, to which the application hooks its error report manager.
    /// </summary>
    public abstract class ErrorReportInvoker
    {
        public static event EventHandler<ErrorReportEventArgs> ErrorReported;

        protected void ReportError(object sender, ErrorReportEventArgs e)
        {
            ErrorReported?.Invoke(sender, e);
        }
    }
}
