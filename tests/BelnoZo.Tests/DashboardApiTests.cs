/*
 * Tests round-trip dashboard API messages as XML between the add-in types (Addin) and the client
 * types (Dash). Receive wraps XML in IpcData with a message code, passes it to the client's static
 * handleData and catches what the static RequestReceived event raises. Answers built on the client
 * side are serialized and parsed back by the add-in's response classes. Values containing &, < and
 * > check that escaping holds both ways.
 */
using System.Collections.Generic;
using Utilities.Interfaces;
using Xunit;
using Addin = Dornevio.DashboardApi;
using Dash = BelnoZo.Business.DashboardApi; // not "Client": a global namespace Client exists

namespace BelnoZo.Tests
{
    /// <summary>
    /// A request the add-in's dashboard API (094) builds, taken by the client's end (065 DashboardApi) as its message
    /// window gets it, and the client's answer read back by 094.
    /// </summary>
    public class DashboardApiTests
    {
        public DashboardApiTests() => Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());

        /// <summary>
        /// Returns null when the event is not raised; the handler is removed in finally so handlers
        /// do not pile up on the static event across tests.
        /// </summary>
        static Dash.IDashboardApiRequest Receive(string xml, int code = Dash.DashboardApi.MessageCode)
        {
            Dash.IDashboardApiRequest received = null;
            Dash.RequestReceivedEventHandler handler = r => received = r;
            Dash.DashboardApi.RequestReceived += handler;
            try { Dash.DashboardApi.handleData(new IpcData(code, xml)); }
            finally { Dash.DashboardApi.RequestReceived -= handler; }
            return received;
        }

        [Fact]
        public void FileserversRequestReachesTheClientAndItsAnswerIsReadBack()
        {
            var request = new Addin.GetActiveFileserversDashboardApiRequest();
            var received = Receive(request.toXml());
            Assert.Equal(request.RequestId, received.RequestId);
            Assert.Equal("GetActiveFileservers", received.Task);

            var answer = new Dash.GetActiveFileserversDashboardApiResponse(received.RequestId, 1);
            // The label's & and < > must survive escaping, and the add-in side must read back the
            // label, path, read-only flag and fileserver type.
            answer.addFileserver("ws1", "Team & <Co>", @"D:\", true, "");
            var parsed = new Addin.GetActiveFileserversDashboardApiResponse(request.RequestId, answer.toXml());
            Assert.True(parsed.Success);
            var fileserver = Assert.Single(parsed.Fileservers);
            Assert.Equal("Team & <Co>", fileserver.Label);
            Assert.Equal(@"D:\", fileserver.Path);
            Assert.Equal(Addin.FileserverType.TeamFileserver, fileserver.Type);
            Assert.True(fileserver.ReadOnly);
        }

        [Fact]
        public void LinkRequestCarriesItsSettingsAndTheLinkOrTheErrorComesBack()
        {
            // Every setting, including the -1, must reach the client's request unchanged.
            var request = new Addin.GetPrideRiaDashboardApiRequest("ws1", @"Mail\a & b.pdf", 7, -1, true, "p<w>", "Subject", "Hi");
            var received = Assert.IsType<Dash.GetPrideRiaDashboardApiRequest>(Receive(request.toXml()));
            Assert.Equal(@"Mail\a & b.pdf", received.Path);
            Assert.Equal(7, received.ExpiryDays);
            Assert.Equal(-1, received.ExpiryDownloads);
            Assert.True(received.Notify);
            Assert.Equal("p<w>", received.AccessPassword);

            // A link with & in its query must come back intact.
            var link = new Addin.GetPrideRiaDashboardApiResponse(request.RequestId,
                new Dash.GetPrideRiaDashboardApiResponse(received.RequestId, 1, "https://x/l?a=1&b=2").toXml());
            Assert.Equal("https://x/l?a=1&b=2", link.PrideRia);

            // An error answer must be read back with Success false and its status and message as
            // sent.
            var error = new Addin.GetPrideRiaDashboardApiResponse(request.RequestId,
                new Dash.ErrorDashboardApiResponse(received.RequestId, 2002, "The Fileserver was not found in the client.").toXml());
            Assert.False(error.Success);
            Assert.Equal(2002, error.Status);
            Assert.Equal("The Fileserver was not found in the client.", error.Message);
        }

        [Fact]
        public void PathSyncRequestBringsItsPathsAndDirections()
        {
            var paths = new List<Addin.SyncPath> { new Addin.SyncPath { Path = @"docs\x & y.xlsx", SyncDirection = Addin.SyncDirection.ClientToServer } };
            var received = Assert.IsType<Dash.SyncDashboardApiRequest>(Receive(new Addin.SyncDashboardApiRequest("ws1", paths).toXml()));
            Assert.Equal("ws1", received.FileserverName);
            Assert.Equal(BelnoZo.Business.SyncType.PathSync, received.SyncType);
            var path = Assert.Single(received.SyncPaths);
            // The client exposes each sync path as a dictionary keyed "Path" and "SyncDirection",
            // with the direction as its enum name.
            Assert.Equal(@"docs\x & y.xlsx", path["Path"]);
            Assert.Equal("ClientToServer", path["SyncDirection"]);
        }

        [Fact]
        public void OtherMessagesAndRequestsWithoutIdAreNotRaised()
        {
            var request = new Addin.GetActiveFileserversDashboardApiRequest();
            // A code other than MessageCode is not raised, nor is a request that has a Task but no
            // request ID.
            Assert.Null(Receive(request.toXml(), code: 2));
            Assert.Null(Receive("<Request><Task>Sync</Task></Request>"));
        }
    }
}
