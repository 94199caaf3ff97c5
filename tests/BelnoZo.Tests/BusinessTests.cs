using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using ClientAPI.DashboardLog;
using ClientAPI;
using DaldeNor;
using ErrorHandling;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// The business layer's roaming.db and local.db (the tables its factories keep) and the server stand-in on
    /// loopback, which the controller URL (https://{ServerHostname}/ctrller/api.php) points at. Made once: the
    /// factories and tables cache their rows and columns for the process.
    /// </summary>
    public sealed class BusinessHome : IDisposable
    {
        public const string Email = "ann@example.org", Password = "s3cret";
        public readonly BelnoZoServer.Server Server;
        public readonly string Roaming, Local, Dir;

        static readonly (string db, string table, string columns)[] Tables =
        {
            ("r", "Setting", "Name, Value"),
            ("r", "Account", "Name, Email, ServerUserName, PwdEnc, PwdSalt, AuthMethod, SamlType, SamlUsername, Confirmed, ConfirmationExpiryDStamp, Trial, TrialExpiryDstamp, PasswordExpiryDstamp, TwoFactorSecret, AllowRememberPassword, SSLTunnelCert, ServerPrivateKey, OpenSSHServerPrivateKey, HeaderColor, HeaderImage, LinkColor, Version"),
            ("r", "Workspace", "Name, Label, Type, StorageApiUrl, WebdavUrl, AutoConnect, LocalReplicaID, SynchronizerID, Indexed, FullSyncStatus, LastSyncDstamp, LastFullSyncDstamp, LastUpdateDstamp"),
            ("r", "Permission", "AccountID, WorkspaceID, Path, AccessType, AllowFolderLink, AllowInvite, AllowWidget, AllowEmail2Folder, Status"),
            ("r", "Acl", "AccountID, WorkspaceID, Status, WorkspaceKeyEnc"),
            ("r", "User", "WorkspaceID, Name, AccountName, Email, AccessType, AllowFolderLink, AllowInvite, AllowWidget, Status"),
            ("l", "LocalSetting", "Name, Value"),
            ("l", "LocalReplica", "Type, CurrentPath, PreferredPath, DataLocation, AutoSyncInterval, FileSystemSyncDelay, Version"),
        };

        public BusinessHome()
        {
            ClientHome.Use();
            // Utilities' plugin factory loads its OS wrapper for Windows or macOS only: on Linux the layer gets the
            // Windows credential crypter (DPAPI, which Mono provides) as that factory would load it there.
            typeof(Utils.UtilitiesAbstractFactory<Utilities.IOSCredentialCrypter>).GetField("_objConcreteFactory",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Utilities.Windows.OSCredentialCrypter());
            Dir = Path.Combine(Path.GetTempPath(), "belnozo-business-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Roaming = Path.Combine(Dir, "roaming.db");
            Local = Path.Combine(Dir, "local.db");
            foreach (var t in Tables)
                Run(t.db == "r" ? Roaming : Local, $"CREATE TABLE IF NOT EXISTS [{t.table}] (ID TEXT PRIMARY KEY, {t.columns})");
            Use();

            int port = FreePort(), httpPort = FreePort();
            Server = new BelnoZoServer.Server(port, httpPort, Dir);
            Server.Store.AddAccount(Email, Password, "Ann", "Lee", true);
            Server.Start();
            // The stand-in's certificate is its own (self-signed): trusted for loopback only.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
                s is HttpWebRequest r && r.RequestUri.IsLoopback;
            BelnoZo.Business.Settings.ForceSetServerHostname("127.0.0.1:" + port);
            // Errors the layer reports go to the stand-in's dashboard log, as the program's start wires it.
            DaldeNor.Singleton<ErrorReportManager>.Instance.Initialize(new DashboardLogsApi(new RequestFactory(new Uri($"http://127.0.0.1:{httpPort}/ctrller/api.php"))));
        }

        /// <summary>Other tests point Table at their own files: each business test points it back.</summary>
        public void Use()
        {
            Utilities.Table.RoamingDatabaseLocation = Roaming;
            Utilities.Table.LocalDatabaseLocation = Local;
        }

        public static void Run(string db, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        /// <summary>Logs on through the layer and stores the account the server describes, as the logon screen does.</summary>
        public Account LogOn()
        {
            var logon = ApiTaskFactory.getInstance().CreateLogonApiTask(Email, Password).send();
            Assert.True(logon.Success, logon.Message);
            var info = ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(logon.Token, Password, Accounts.AuthMethod.Password, true).send();
            Assert.True(info.Success, info.Message);
            var account = AccountFactory.getInstance().getByEmail(Email);
            account.Token = logon.Token;
            return account;
        }

        public void Dispose() => Server.Dispose();
    }

    [Collection("Table databases")]
    public class BusinessTests : IClassFixture<BusinessHome>
    {
        private readonly BusinessHome home;

        public BusinessTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
        }

        [Fact]
        public void LogOn_stores_the_account_the_server_describes()
        {
            var account = home.LogOn();
            Assert.Equal("Ann Lee", account.Name);
            Assert.Equal(BusinessHome.Email, account.ServerUserName);
            Assert.True(account.Confirmed);
            Assert.False(account.Trial);
        }

        [Fact]
        public void A_created_workspace_is_listed_and_stored_locally()
        {
            var account = home.LogOn();
            var created = new CreateVaultApiTask(account, "Team Docs").send();
            Assert.True(created.Success, created.Message);

            var listed = ApiTaskFactory.getInstance().CreateGetFileserversApiTask(account).send();
            var fileserver = Assert.Single(listed.FileserversXmlNodes.Cast<System.Xml.XmlNode>(), n => n.SelectSingleNode("Label").InnerText == "Team Docs");
            var workspace = WorkspaceFactory.getInstance().createFromApiXml(fileserver);
            WorkspaceFactory.getInstance().Update(workspace);

            Assert.Equal(created.FileserverName, WorkspaceFactory.getInstance().getByName(created.FileserverName).Name);
            Assert.Equal("Team Docs", workspace.Label);
        }
    }
}
