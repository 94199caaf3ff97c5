/*
 * Tests the error handling and logging core. A ThreadSynchronizer runs calls on its own named
 * thread and reports a throwing call through the static ErrorReportInvoker.ErrorReported event.
 * The ErrorReportManager singleton passes reports on to a dashboard logs API and keeps going when
 * that API throws. LogLevelConverter maps levels to maximum NLog levels. The constructor runs
 * before each test, so class loggers exist first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ClientAPI.DashboardLog;
using DaldeNor;
using ErrorHandling;
using Logging.NLog;
using Threading;
using Xunit;
using LogLevel = Logging.LogLevel;
using NLogLevel = NLog.LogLevel;
using LogCode = ErrorHandling.LogCode;

namespace BelnoZo.Tests
{
    public class FoundationCoreTests
    {
        // As the program does at start: class loggers exist before ErrorReporter takes its own.
        public FoundationCoreTests() => Logging.LogManager.ClassLoggerSetup(new NLogLogManagerClassLogInitializer());

        /// <summary>
        /// Dashboard API that records the message, description and code of each Log call, or throws
        /// IOException when Fail is set.
        /// </summary>
        private class RecordingLogsApi : IDashboardLogsApi
        {
            public readonly List<(string message, string description, int code)> Calls = new List<(string, string, int)>();
            public bool Fail;

            public void Log(string locationID, string message, string description, int code, string version, string operatingSystem)
            {
                if (Fail) throw new IOException("dashboard unreachable");
                Calls.Add((message, description, code));
            }
        }

        [Fact]
        public void ThreadSynchronizer_runs_on_its_thread_and_reports_a_failing_call()
        {
            var reports = new List<ErrorReportEventArgs>();
            using (var switcher = new ThreadSynchronizer("Test Worker"))
            {
                // The invoker event is static and seen by every test, so only reports sent by this
                // synchronizer are kept.
                EventHandler<ErrorReportEventArgs> onReport = (o, e) => { if (o == switcher) reports.Add(e); };
                ErrorReportInvoker.ErrorReported += onReport;
                try
                {
                    // The call runs on the synchronizer's thread, which carries the name given to
                    // the constructor.
                    Assert.Equal("Test Worker", switcher.run(new Func<string>(() => Thread.CurrentThread.Name)));
                    // A throwing call gives the caller null instead of an exception; the failure
                    // shows up only as a report.
                    Assert.Null(switcher.run(new Func<string>(() => throw new InvalidOperationException("boom"))));
                }
                finally
                {
                    // Unsubscribe so that the static event keeps no handler of this test.
                    ErrorReportInvoker.ErrorReported -= onReport;
                }
            }
            var report = Assert.Single(reports);
            Assert.Equal((int)LogCode.EX_InvocationException, report.Code);
            Assert.Contains("Test Worker", report.Message);
            // The exception may be reported wrapped or as thrown, so the inner exception is
            // checked when there is one.
            Assert.IsType<InvalidOperationException>(report.Ex.InnerException ?? report.Ex);
        }

        [Fact]
        public void ErrorReportManager_sends_the_code_and_innermost_exception_to_the_dashboard()
        {
            var api = new RecordingLogsApi();
            // The manager is one shared instance, so each test initializes it with its own API,
            // and reports go to the API that was set last.
            Singleton<ErrorReportManager>.Instance.Initialize(api);

            Singleton<ErrorReportManager>.Instance.Report((int)LogCode.EX_InvocationException, "switch failed", new Exception("outer", new IOException("disk gone")));

            var call = Assert.Single(api.Calls);
            Assert.Equal((int)LogCode.EX_InvocationException, call.code);
            Assert.Equal(nameof(LogCode.EX_InvocationException), call.description);
            // The message starts with the given text and goes on with the innermost exception,
            // here the IOException and not "outer".
            Assert.StartsWith("switch failed", call.message);
            // The description is the name of the code, as in EX_InvocationException.
            Assert.Contains("IOException: disk gone", call.message);
        }

        [Fact]
        public void ErrorReportManager_swallows_a_failing_dashboard()
        {
            Singleton<ErrorReportManager>.Instance.Initialize(new RecordingLogsApi { Fail = true });
            // Passes if Report returns without throwing, although the API throws IOException.
            Singleton<ErrorReportManager>.Instance.Report(LogCode.Exception, "lost");
        }

        [Fact]
        public void LogLevelConverter_maps_levels_to_NLog_levels()
        {
            Assert.Equal(NLogLevel.Warn, LogLevelConverter.ToMaxNLogLevel(LogLevel.Warn));
            // All maps to Fatal, the highest NLog level, because the result is a maximum level.
            Assert.Equal(NLogLevel.Fatal, LogLevelConverter.ToMaxNLogLevel(LogLevel.All));
            Assert.Equal(NLogLevel.Off, LogLevelConverter.ToMaxNLogLevel(LogLevel.Off));
        }
    }
}
