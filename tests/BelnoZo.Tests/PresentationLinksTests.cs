/*
 * Tests the screens for file and folder links, the update check and the log export. Each screen is
 * driven through its controller with a FakeForm, while the BusinessHome fixture's server Store
 * records what the client sent. Files the server should already hold are put into the store under
 * its Gate lock, as a sync would leave them. The update test swaps GUIManager's private toolkit
 * for FormsToolkit by reflection, so the views it shows can be seen, and puts the toolkit back
 * afterwards. StartLogging repeats the program's start-up steps before any log line is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Xunit;
using static BelnoZo.Tests.PresentationTests;

namespace BelnoZo.Tests
{
    /// <summary>The screens of links, client updates and logs, through their controllers and the business layer.</summary>
    [Collection("Table databases")]
    public class PresentationLinksTests : IClassFixture<BusinessHome>
    {
        private readonly BusinessHome home;

        /// <summary>
        /// xUnit builds a new instance for every test, so Use and the toolkit install run before
        /// each test against the shared fixture.
        /// </summary>
        public PresentationLinksTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
            TestToolkit.Install();
        }

        [Fact]
        public void Get_a_link_for_a_file_from_the_GetLink_screen_copies_the_link_the_server_made()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out string folder);
            string file = Path.Combine(folder, "plan.txt");
            File.WriteAllText(file, "v1");
            var store = home.Server.Store;
            lock (store.Gate) // the file as a sync uploaded it
                store.Put(store.ByName(workspace.Name), "plan.txt", IO.NodeType.File, 0, 0, new byte[] { 1 }, "h1", Guid.Empty);
            // The clipboard is the platform part the screen writes the link to; recording its
            // calls lets the test read the text.
            var clipboard = new FakeForm<Utilities.Interfaces.IClipboard>();
            UsePlatform(clipboard.Form);
            var screen = new FakeForm<IGetLink>();
            // The form info gives only the local path, which the controller must resolve to the
            // imported workspace.
            new GetLinkController(GUIManager.createInvoker<IGetLink>(screen.Form), new GetLinkFormInfo(file));

            screen.Raise("load");
            // activate shows the lookup has finished; the copy is raised only afterwards because
            // it needs the workspace and the account.
            WaitFor(() => screen.Called("activate"), "the screen found the file's workspace and account");
            // The values 7 and -1 must come back unchanged as the link's ExpiryDays and
            // ExpiryDownloads; the other arguments are passed as shown.
            screen.Raise("copyToClipboardClicked", 7, -1, false, "", "", false);

            WaitFor(() => screen.Called("Close"), "the screen closed once the link was copied");
            BelnoZoServer.Link link;
            // Exactly one link exists for this workspace; it is read under the lock, which guards
            // the server's Links.
            lock (store.Gate) link = Assert.Single(store.Links, l => l.Workspace == workspace.Name);
            Assert.Equal(("plan.txt", false, 7, -1), (link.Path, link.Folder, link.ExpiryDays, link.ExpiryDownloads));
            // The clipboard text ends with the server's token, so the link copied is the one the
            // server made.
            Assert.True(clipboard.Called("SetText", a => ((string)a[0]).EndsWith("/link/" + link.Token)), "the link is on the clipboard");
        }

        [Fact]
        public void The_PrideRia_screen_for_a_file_of_a_workspace_comes_to_the_front()
        {
            PresentationTests.ImportedWorkspace(home, out string folder);
            string file = Path.Combine(folder, "plan.txt");
            File.WriteAllText(file, "v1");
            var screen = new FakeForm<IPrideRia>();
            new PrideRiaController(GUIManager.createInvoker<IPrideRia>(screen.Form), new PrideRiaFormInfo(file));

            screen.Raise("load");

            // Loading is enough: activate is called only once the file's workspace and account
            // have been found.
            WaitFor(() => screen.Called("activate"), "the screen found the file's workspace and account and came to the front");
        }

        [Fact]
        public void Send_a_folder_link_from_the_FolderLink_screen_to_a_recipient()
        {
            var workspace = PresentationTests.ImportedWorkspace(home, out string folder);
            // A real local folder matched by a Directory entry on the server that has no content
            // and no hash.
            string plans = Directory.CreateDirectory(Path.Combine(folder, "Plans")).FullName;
            var store = home.Server.Store;
            lock (store.Gate)
                store.Put(store.ByName(workspace.Name), "Plans", IO.NodeType.Directory, 0, 0, null, null, Guid.Empty);
            // Only the recipient getter is answered; every other getter gets null.
            var screen = new FakeForm<IFolderLink> { Answer = (name, args) => name == "GetTo" ? "bob@example.org" : null };
            new FolderLinkController(GUIManager.createInvoker<IFolderLink>(screen.Form), new FolderLinkFormInfo(plans));

            screen.Raise("load");
            // okClicked is raised only after activate, once an account allowed to link the folder
            // has been found.
            WaitFor(() => screen.Called("activate"), "the screen found the folder's workspace and an account allowed to link it");
            screen.Raise("okClicked");

            // The link is sent in the background; the screen closes once it is (or earlier, should the import's open, still
            // going on, update the workspace while the screen loads), so both are waited for.
            WaitFor(() => { lock (store.Gate) return screen.Called("Close") && store.Links.Any(l => l.Workspace == workspace.Name); }, "the link was sent and the screen closed");
            // Exactly one link: sending it did not repeat it.
            BelnoZoServer.Link link;
            lock (store.Gate) link = Assert.Single(store.Links, l => l.Workspace == workspace.Name);
            // The recipients are joined with ';' so the list compares as one string.
            Assert.Equal(("Plans", true, "bob@example.org"), (link.Path, link.Folder, string.Join(";", link.Recipients)));
        }

        [Fact]
        public void A_FolderLink_screen_that_found_no_workspace_lets_a_logon_store_the_account()
        {
            Account account = home.LogOn();
            // A folder outside every workspace, so loading can only report that none was found.
            string elsewhere = Directory.CreateDirectory(Path.Combine(home.Dir, "Elsewhere", "Plans")).FullName;
            var screen = new FakeForm<IFolderLink>();
            new FolderLinkController(GUIManager.createInvoker<IFolderLink>(screen.Form), new FolderLinkFormInfo(elsewhere));

            screen.Raise("load");
            WaitFor(() => screen.Called("SetMessage"), "the screen found no workspace for the folder");
            try
            {
                // The account changes only after SetMessage was seen, so the screen hears the
                // logon while it shows the no-workspace message.
                account.LogonStatus = LogonStatus.LoggedOn;
                AccountFactory.getInstance().Update(account); // as the logon stores it: the screen hears of it
            }
            finally
            {
                // The screen is closed in finally, whether or not the update throws. The test
                // passes if hearing the logon raises nothing.
                screen.Raise("closed", screen.Form);
            }
        }

        /// <summary>The toolkit as WPF's is to GUIManager.show: it hands over the view named (here a test's form) and shows it.</summary>
        private class FormsToolkit : TestToolkit, IGUIManager
        {
            /// <summary>
            /// Views by name, returned by createGui, with null for any other name. It is locked
            /// because the test and GUIManager's calls both reach it.
            /// </summary>
            public readonly Dictionary<string, object> Forms = new Dictionary<string, object>();
            /// <summary>
            /// Every view handed to show, in order, read by the test under the same lock.
            /// </summary>
            public readonly List<object> Shown = new List<object>();
            object IGUIManager.createGui(string pName) { lock (Forms) return Forms.TryGetValue(pName, out var form) ? form : null; }
            void IGUIManager.show(object pGui) { lock (Shown) Shown.Add(pGui); }
        }

        /// <summary>A form of the name of the toolkit's view, as GUIManager finds its invoker and controller by that name.</summary>
        public interface UpdateAvailable : IUpdateAvailable { }

        [Fact]
        public void Check_for_updates_from_the_About_screen_shows_the_newer_version_the_server_offers()
        {
            Utilities.ProxyManager.initialize(new ProxyCreator()); // as the program's start does
            UsePlatform(new FakeForm<Utilities.Interfaces.IProxyDetector>().Form); // the OS finds no proxy
            var version = BelnoZo.Business.Settings.ClientVersion;
            var store = home.Server.Store;
            lock (store.Gate)
            {
                // One major version above the client's own, so the server offers a newer client.
                store.AvailableVersion = new Version(version.Major + 1, 0, 0, 0).ToString();
                // The deadline is three days from now in Unix seconds, which the form must receive
                // as 3 days remaining.
                store.UpdateDeadline = DateTimeOffset.Now.AddDays(3).ToUnixTimeSeconds().ToString();
            }
            var about = new FakeForm<IAbout>();
            var offered = new FakeForm<UpdateAvailable>();
            GUIManager.createController(GUIManager.createInvoker<IAbout>(about.Form));
            // GUIManager's private static toolkit is swapped so that the UpdateAvailable view
            // comes from forms. The old toolkit is kept so it can be put back.
            FieldInfo factory = typeof(GUIManager).GetField("_objConcreteFactory", BindingFlags.NonPublic | BindingFlags.Static);
            object toolkit = factory.GetValue(null);
            var forms = new FormsToolkit();
            // Keyed by the view name GUIManager asks for, which is why the interface declared
            // above carries that exact name.
            forms.Forms["UpdateAvailable"] = offered.Form;
            factory.SetValue(null, forms);
            try
            {
                about.Raise("checkForUpdatesClicked");

                // GUIManager hands show the form wrapped in its UpdateAvailableInvoker, so that is
                // what Shown holds.
                WaitFor(() => { lock (forms.Shown) return forms.Shown.OfType<BelnoZo.Presentation.Invokers.UpdateAvailableInvoker>().Any(); }, "the UpdateAvailable form was shown");
            }
            finally
            {
                factory.SetValue(null, toolkit);
                // Both offer values are cleared so that other tests' update checks find nothing.
                lock (store.Gate) store.AvailableVersion = store.UpdateDeadline = "";
            }
            // Checked after the toolkit is restored: the days left reached the shown form.
            Assert.True(offered.Called("setDaysRemaining", a => (int?)a[0] == 3), "the form got the days left to the deadline");
            Assert.True(about.Called("ClearMessage"));
        }

        [Fact]
        public void Export_logs_from_the_About_screen_packs_the_logs_and_databases_into_an_archive()
        {
            StartLogging();
            // Archives already in the temp folder are noted so the new one can be told apart.
            var before = Directory.GetFiles(BelnoZo.Business.Settings.TempDir, "*.zip");
            var about = new FakeForm<IAbout>();
            GUIManager.createController(GUIManager.createInvoker<IAbout>(about.Form));

            about.Raise("exportLogsClicked");

            List<string> names = null;
            // If no new zip exists yet, null reaches Entries, whose catch returns null, so WaitFor
            // keeps polling until the archive can be opened.
            WaitFor(() => (names = Entries(Directory.GetFiles(BelnoZo.Business.Settings.TempDir, "*.zip").Except(before).SingleOrDefault())) != null, "the archive was made");
            Assert.Contains(names, n => n.StartsWith("logs/"));
            // The export holds the log folder's entries and also the roaming database at the
            // archive's top level.
            Assert.Contains("roaming.db", names);
        }

        [Fact]
        public void Logs_the_server_asks_for_are_sent_to_the_secure_log_address()
        {
            // The upload address is set on the server's own host name, so the logs reach the
            // fixture's server.
            BelnoZo.Business.Settings.SecureLogUrl = "https://" + BelnoZo.Business.Settings.ServerHostname + "/log/dashboardlogs";
            StartLogging();
            Account account = home.LogOn();
            var store = home.Server.Store;
            // A SendLogFiles message for the account naming this location and a maximum log age of
            // 1, delivered by the next poll.
            store.Post(BusinessHome.Email, Guid.NewGuid(), "SendLogFiles", new XElement("Body",
                new XElement("LocationId", BelnoZo.Business.Settings.LocationID), new XElement("MaxLogFileAge", 1)));

            PollTask.Poll(account);

            WaitFor(() => { lock (store.Gate) return store.LogArchives.Count > 0; }, "the logs were uploaded");
            var sent = store.LogArchives[0];
            // The upload is tagged with the location the request named.
            Assert.Equal(BelnoZo.Business.Settings.LocationID.ToString(), sent.Location);
            string zip = Path.Combine(home.Dir, "sent.zip");
            // The uploaded bytes are written to a file so that Entries can open them as a zip.
            File.WriteAllBytes(zip, sent.Zip);
            Assert.Contains(Entries(zip), n => n.StartsWith("logs/"));
        }

        /// <summary>As the program's start does: the OS file system part (supplied here), the proxy creator, then the logging.</summary>
        private static void StartLogging()
        {
            // The file system part answers only GetFilePathFromResources, mapping a resource name
            // to a file in the test's output folder; other calls get null.
            IO.Filesystem.Filesystem.Init(new FakeForm<IO.Filesystem.IFilesystem> { Answer = (name, args) => name == "GetFilePathFromResources" ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)args[0]) : null }.Form);
            Utilities.ProxyManager.initialize(new ProxyCreator());
            UsePlatform(new FakeForm<Utilities.Interfaces.IProxyDetector>().Form);
            LoggingTask.init();
            Logging.LogManager.GetClassLogger(typeof(PresentationLinksTests)).Error("export me"); // a line in the logs
        }

        /// <summary>The entries of a finished zip; null while there is none or it is still being written.</summary>
        private static List<string> Entries(string pZip)
        {
            // Any failure, such as a null path, a missing file or a zip still being written, gives
            // null instead of throwing.
            try
            {
                using (var archive = new ZipArchive(File.OpenRead(pZip)))
                    return archive.Entries.Select(e => e.FullName).ToList();
            }
            catch (Exception) { return null; }
        }
    }
}
