/*
 * Routes error reports to an ErrorReporter built over a dashboard logs API. Initialize must run
 * before either Report overload, because Reporter is null until then. The int overload converts
 * its code with ErrorReporter.ToLogCode and forwards to the LogCode overload.
 */
using ClientAPI.DashboardLog;
using DaldeNor;
using System;

namespace ErrorHandling
{
    public class ErrorReportManager : Singleton<ErrorReportManager>
    {
        public IErrorReporter Reporter { get; private set; }

        public void Initialize(IDashboardLogsApi api)
        {
            Reporter = new ErrorReporter(api);
        }

        protected ErrorReportManager()
        { }

        public void Report(int code, string message, Exception ex = null)
        {
            Report(ErrorReporter.ToLogCode(code), message, ex);
        }

        public void Report(LogCode code, string message, Exception ex=null)
        {
            Reporter.Report(code, message, ex);
        }
    }
}
