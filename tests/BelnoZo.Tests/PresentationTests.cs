/*
 * Runs the presentation layer's controllers against a recording GUI toolkit and FakeForm proxies
 * in place of windows, with the BusinessHome fixture's server behind them. TestToolkit.Install
 * writes TestToolkit into GUIManager's plugin factory by reflection, so GUIManager's toolkit calls
 * reach TestToolkit, which keeps each notification in Notified and lends its own GUI thread.
 * FakeForm, a RealProxy, records every interface call and keeps every event handler, so a test
 * raises events as the user would and then polls the record through WaitFor, which tries for about
 * ten seconds. ImportedWorkspace and SolveOnScreen are shared setups: the first creates a
 * workspace on the server and opens it over a folder, the second solves a sync problem through its
 * screen; the other test classes call them too.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Xml.Linq;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.Interfaces;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// The GUI toolkit GUIManager loads through its plugin factory (in the program BelnoZo.Presentation.WPF's
    /// GUIManager), supplied by the tests: a GUI thread of its own and a record of what it was asked to show.
    /// </summary>
    public class TestToolkit : IGUIManager
    {
        /// <summary>
        /// One GUI thread for the whole test run; GUIManager gets it from getGuiSynchronizer and
        /// runs its GUI work there.
        /// </summary>
        public static readonly Threading.ThreadSynchronizer Gui = Threading.ThreadSwitcherFactory.Create("Test GUI Thread");
        /// <summary>
        /// Filled from any thread and read by tests, always under its own lock; nothing here clears
        /// it, so a test looks for its own notification rather than counting all.
        /// </summary>
        public static readonly List<object> Notified = new List<object>();

        /// <summary>
        /// No window is ever made: bootstrap, run, show and the like do nothing, and createGui
        /// hands back null.
        /// </summary>
        public void bootstrap() { }
        public void run() { }
        public void exit(bool pShowWarning) { }
        public object createGui(string pName) => null;
        public void show(object pGui) { }
        public void notify(INotification pNotification) { lock (Notified) Notified.Add(pNotification); }
        public void notify(ISpecificNotification pNotification) { lock (Notified) Notified.Add(pNotification); }
        public void RunInstaller() { }
        public Threading.ThreadSwitcher getGuiSynchronizer() => Gui;
        public void showDialog(object pGui) { }
        public void setCulture(string pCulture) { }

        /// <summary>Names this class and this assembly to GUIManager's plugin factory before GUIManager starts.</summary>
        public static void Install()
        {
            // GUIManager's plugin factory is a private nested class, found by name.
            Type factory = typeof(GUIManager).GetNestedType("GUIManagerPluginFactory", BindingFlags.NonPublic);
            // Static fields of a generic type are kept per closed type, so this closed
            // PluginFactory is the one whose fields GUIManager's factory reads.
            Type plugin = typeof(Utilities.PluginFactory<,>).MakeGenericType(typeof(IGUIManager), factory);
            // A type nested in a generic class takes the outer class's type arguments, so
            // AssemblyLoadInfo is closed with the same two types.
            Type info = plugin.GetNestedType("AssemblyLoadInfo", BindingFlags.NonPublic).MakeGenericType(typeof(IGUIManager), factory);
            var map = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), info));
            // Under the "WPF" key the entry names TestToolkit's full type name and this test
            // assembly's file, so the factory loads TestToolkit from here.
            map["WPF"] = Activator.CreateInstance(info, typeof(TestToolkit).FullName, typeof(TestToolkit).Assembly.Location);
            // The whole static map is replaced; running Install again puts the same single entry
            // back.
            plugin.GetField("_dicAss", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, map);
        }
    }

    /// <summary>
    /// A form (or other toolkit object) of interface T as the toolkit would hand it over: calls into it are recorded,
    /// the handlers its events get are kept so a test can raise them as the user would.
    /// </summary>
    public class FakeForm<T> : RealProxy
    {
        /// <summary>
        /// Each non-event call in the order it arrived, with its name and arguments; read and
        /// written under the events lock.
        /// </summary>
        public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
        /// <summary>
        /// The value a call returns, chosen by method name; property reads come as their accessor
        /// names, such as "get_NewVaultLabel".
        /// </summary>
        public Func<string, object[], object> Answer = (name, args) => null;
        /// <summary>
        /// Keyed by event name without the add_ or remove_ prefix; one combined delegate holds all
        /// handlers of an event.
        /// </summary>
        private readonly Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();

        public FakeForm() : base(typeof(T)) { }

        /// <summary>
        /// A transparent proxy of type T; every member call on it lands in Invoke.
        /// </summary>
        public T Form => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage pMessage)
        {
            var call = (IMethodCallMessage)pMessage;
            var method = (MethodInfo)call.MethodBase;
            object result = null;
            lock (events)
            {
                // Subscribing reaches the proxy as a call to add_Name: the handler is combined
                // into the stored delegate, so a raise calls every subscriber.
                if (method.Name.StartsWith("add_"))
                    events[method.Name.Substring(4)] = Delegate.Combine(events.TryGetValue(method.Name.Substring(4), out var d) ? d : null, (Delegate)call.Args[0]);
                else if (method.Name.StartsWith("remove_"))
                    events[method.Name.Substring(7)] = Delegate.Remove(events.TryGetValue(method.Name.Substring(7), out var d) ? d : null, (Delegate)call.Args[0]);
                else
                {
                    // Any other call is recorded before it is answered, so Called sees it even if
                    // Answer throws.
                    Calls.Add((method.Name, call.Args));
                    result = Answer(method.Name, call.Args);
                    // Only value-type results get a default: an unanswered bool getter yields
                    // false and an int one yields 0, while reference types and void keep null.
                    if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                        result = Activator.CreateInstance(method.ReturnType);
                }
            }
            // No out arguments are handed back.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        public void Raise(string pEvent, params object[] pArgs)
        {
            Delegate handler;
            // The handler is taken under the lock but invoked outside it, so a handler that calls
            // into the form from another thread is not kept waiting on the lock.
            lock (events) events.TryGetValue(pEvent, out handler);
            // Raising an event with no subscriber does nothing; pArgs must match the handler's
            // parameters, as DynamicInvoke checks them.
            handler?.DynamicInvoke(pArgs);
        }

        public bool Called(string pName, Func<object[], bool> pArgs = null)
        {
            // Taken under the lock as controller threads may be adding calls while a test checks.
            lock (events) return Calls.Any(c => c.Name == pName && (pArgs == null || pArgs(c.Args)));
        }
    }

    [Collection("Table databases")]
    public class PresentationTests : IClassFixture<BusinessHome>
    {
        private readonly BusinessHome home;

        public PresentationTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
            TestToolkit.Install();
        }

        /// <summary>The platform part Utilities' facade for I hands calls to (its plugin factory knows Windows and macOS).</summary>
        internal static void UsePlatform<I>(I pPart)
        {
            typeof(Utils.UtilitiesAbstractFactory<I>).GetField("_objConcreteFactory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, pPart);
        }

        internal static void WaitFor(Func<bool> pCondition, string pWhat)
        {
            // Checks up to 200 times, 50 ms apart, so a condition gets about ten seconds.
            for (int i = 0; i < 200 && !pCondition(); i++)
                Thread.Sleep(50);
            // Checked once more after the loop so a condition met during the last sleep still
            // passes; otherwise the test fails with pWhat.
            Assert.True(pCondition(), pWhat);
        }

        [Fact]
        public void Poll_message_from_the_server_shows_its_notification()
        {
            Account account = home.LogOn();
            // Queues a SendNotifier message for the account on the server, with a fresh ID; its
            // body carries the text the notification must show.
            home.Server.Store.Post(BusinessHome.Email, Guid.NewGuid(), "SendNotifier",
                new XElement("Body", new XElement("LocationId", ""), new XElement("Message", "Maintenance tonight"), new XElement("URL", "")));

            // One poll fetches the queued message and hands it to its handler; the notification
            // arrives asynchronously, hence the wait.
            PollTask.Poll(account);

            WaitFor(() => { lock (TestToolkit.Notified) return TestToolkit.Notified.OfType<ISpecificNotification>().Any(n => n.Text == "Maintenance tonight"); },
                "the toolkit was asked to show the server's notification");
        }

        [Fact]
        public void Poll_message_of_the_older_pipe_reaches_its_handler()
        {
            Account account = home.LogOn();
            // The key travels encrypted in the message body; the assert reads the plain key back,
            // so the handler decrypted it before storing it.
            home.Server.Store.Post(BusinessHome.Email, Guid.NewGuid(), "UpdateServerInfo",
                new XElement("Body", new XElement("OpenSSHPrivateKey", Utilities.Crypter.encrypt("ssh-key-2", "Password"))));

            PollTask.Poll(account);

            WaitFor(() => AccountFactory.getInstance().getByEmail(BusinessHome.Email).OpenSSHKey == "ssh-key-2",
                "the UpdateServerInfo handler stored the key the message carries");
        }
    
        [Fact]
        public void Create_a_workspace_from_the_CreateWorkspace_screen()
        {
            Account account = home.LogOn();
            // Marked logged on and stored, so the screen's load lists the account through
            // SetAccounts.
            account.LogonStatus = LogonStatus.LoggedOn;
            AccountFactory.getInstance().Update(account);
            // The drive part answers getUnusedDrives with one drive, the one the screen's answer
            // below then selects.
            UsePlatform(new FakeForm<Utilities.Interfaces.IDrive> { Answer = (name, args) => name == "getUnusedDrives" ? new List<string> { "X:" } : null }.Form);
            // A random suffix keeps the label free on the shared server store whatever earlier
            // tests created.
            string label = "Plans" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = new FakeForm<ICreateWorkspace> { Answer = (name, args) => name == "GetFileserverLabel" ? label : name == "GetSelectedDriveLetter" ? "X:" : null };
            GUIManager.createController(GUIManager.createInvoker<ICreateWorkspace>(screen.Form));

            screen.Raise("load");
            WaitFor(() => screen.Called("SetAccounts"), "the screen listed the logged-on accounts");
            screen.Raise("labelChanged", label);
            // OK is raised only once the server has found the label free; the okClicked arguments
            // are the account's email, the label and the drive.
            WaitFor(() => screen.Called("SetValidationStatus", a => (GUIValidationStatus)a[0] == GUIValidationStatus.Success), "the server found the label free");
            screen.Raise("okClicked", BusinessHome.Email, label, "X:");

            WaitFor(() => WorkspaceFactory.getInstance().GetAll().Any(w => w.Label == label), "the workspace was created and stored");
            Assert.NotNull(home.Server.Store.ByLabel(label));
        }
    
        [Fact]
        public void A_free_label_on_the_CreateDirectory_screen_is_valid()
        {
            string label = "Notes" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = new FakeForm<ICreateDirectory> { Answer = (name, args) => name == "get_NewVaultLabel" ? label : null };
            // The folder for the new directory lies under the fixture's home and is named after
            // the label.
            new CreateDirectoryController(GUIManager.createInvoker<ICreateDirectory>(screen.Form), new BelnoZo.Presentation.FormInfo.CreateDirectoryFormInfo(Path.Combine(home.Dir, label)));

            screen.Raise("vaultLabelChanged");

            // Intermediate statuses are skipped; the wait ends at the first final status, and the
            // next assert requires the last one set to be Valid.
            WaitFor(() => screen.Called("set_ValidationStatus", a => (GUIValidationStatus)a[0] != GUIValidationStatus.Checking && (GUIValidationStatus)a[0] != GUIValidationStatus.NotChecking), "the server checked the label");
            Assert.Equal(GUIValidationStatus.Valid, screen.Calls.Last(c => c.Name == "set_ValidationStatus").Args[0]);
        }

        [Fact]
        public void An_account_with_a_stored_password_logs_on_at_start_without_the_logon_screen()
        {
            Account account = home.LogOn();
            // A stored password, no token and a logged-off status: the state the program's start
            // finds for such an account.
            account.StoredPwdEnc = BusinessHome.Password;
            account.Token = null;
            account.LogonStatus = LogonStatus.LoggedOff;
            AccountFactory.getInstance().Update(account);

            var controller = new HeadlessLogonController();
            controller.initialise();
            // loadAccount returns true when it finds an account to log on without a screen; the
            // logon itself is waited for below.
            Assert.True(controller.loadAccount());

            WaitFor(() => AccountFactory.getInstance().getByEmail(BusinessHome.Email).LogonStatus == LogonStatus.LoggedOn, "the account logged on");
            // The token is read off the same account object the test changed and stored.
            Assert.False(string.IsNullOrEmpty(account.Token));
        }

        [Fact]
        public void Log_on_from_the_Logon_screen_opens_the_account_certificate_from_the_server()
        {
            Account account = home.LogOn();
            // Token and client certificate cleared so the logon has to fetch a new certificate
            // from the server.
            account.Token = account.ClientCertificate = null;
            account.LogonStatus = LogonStatus.LoggedOff;
            AccountFactory.getInstance().Update(account);
            // An IActiveDirectoryDomainProvider whose every call returns null or a default, so no
            // domain is found.
            DaldeNor.CurrentEnvironment.InitializeDomainProvider(new FakeForm<DaldeNor.IActiveDirectoryDomainProvider>().Form); // no domain, as the program's start asks the OS
            var screen = new FakeForm<ILogon>();
            GUIManager.createController(GUIManager.createInvoker<ILogon>(screen.Form));

            screen.Raise("logonClicked", BusinessHome.Email, BusinessHome.Password, null, false);

            WaitFor(() => screen.Called("Close"), "the logon screen closed after the logon");
            Assert.Equal(LogonStatus.LoggedOn, account.LogonStatus);
            Assert.Equal("CN=" + BusinessHome.Email, account.Certificate.Subject);
        }

        [Fact]
        public void A_second_SAML_form_logon_is_not_answered_by_the_first_attempts_handlers()
        {
            Account account = home.LogOn();
            // Saved so finally can give the shared account back its usual way of logging on.
            var (authMethod, samlType) = (account.AuthMethod, account.SamlType);
            (account.AuthMethod, account.SamlType) = (Accounts.AuthMethod.Saml, Accounts.SamlType.Form); // an account that signs on in the SAML browser
            account.Token = account.ClientCertificate = null;
            account.LogonStatus = LogonStatus.LoggedOff;
            AccountFactory.getInstance().Update(account);
            DaldeNor.CurrentEnvironment.InitializeDomainProvider(new FakeForm<DaldeNor.IActiveDirectoryDomainProvider>().Form);
            var screen = new FakeForm<ILogon>();
            GUIManager.createController(GUIManager.createInvoker<ILogon>(screen.Form));
            Action settle = () =>
            {
                new Threading.TypeSafeVoidThreadSwitcher<int>(Threading.ThreadSwitcherFactory.MainSwitcher).run(_ => { }, 0);
                new Threading.TypeSafeVoidThreadSwitcher<int>(TestToolkit.Gui).run(_ => { }, 0);
            };
            // Counts the wrong-password messages the logon screen has been given so far.
            Func<int> refusals = () => screen.Calls.Count(c => c.Name == "SetMessage" && Equals(c.Args[0], ErrorHandling.LogCode.LogonPasswordNotCorrect));
            try
            {
                var counts = new List<int>();
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    // An empty password with the SAML form type sends the logon through the SAML
                    // browser.
                    screen.Raise("logonClicked", BusinessHome.Email, "", null, false);
                    settle();
                    // The browser the attempt opened (the toolkit here has no window for it), closed by the user unsigned.
                    var browser = new FakeForm<ISamlBrowser>();
                    new SamlBrowserController(GUIManager.createInvoker<ISamlBrowser>(browser.Form), new BelnoZo.Presentation.FormInfo.SamlBrowserFormInfo(new Uri("https://idp.example.org/")));
                    // closing then closed, the order in which a window reports being shut; the
                    // browser closed unsigned counts as a refused logon.
                    browser.Raise("closing");
                    browser.Raise("closed", browser.Form);
                    settle();
                    counts.Add(refusals());
                }

                // Each attempt must add exactly one refusal: if the first attempt's handlers still
                // answered the second attempt, its count would jump by two, giving 1 and 3.
                Assert.Equal(new[] { 1, 2 }, counts);
            }
            finally
            {
                (account.AuthMethod, account.SamlType) = (authMethod, samlType);
                AccountFactory.getInstance().Update(account);
            }
        }

        /// <summary>A new workspace of the logged-on account imported as a synced folder, as the dashboard's import does.</summary>
        internal static BelnoZo.Business.Workspace ImportedWorkspace(BusinessHome home, out string pFolder)
        {
            Account account = home.LogOn();
            account.LogonStatus = LogonStatus.LoggedOn;
            AccountFactory.getInstance().Update(account);
            // Creates the workspace on the server under a random name; the reply's XML then
            // becomes the client's Workspace.
            var created = new BelnoZo.Business.API.CreateVaultApiTask(account, "Folder" + Guid.NewGuid().ToString("N").Substring(0, 6)).send();
            var workspace = WorkspaceTask.getInstance().CreateFromXml(created.ResponseXML, account);
            // As the program's start (017 AppConfig) sets them: Windows paths, and the OS file system part (supplied here).
            IO.Path.GlobalPathFactory.SetFactories(new IO.filesystem.windows.Path.WindowsRootlessPathFactory(), new IO.filesystem.windows.Path.WindowsRelativePathFactory());
            // The OS file system part is a FakeForm: its calls are answered with null or defaults.
            LocalReplicaFactory.FileSystem = new FakeForm<IO.Filesystem.IFilesystem>().Form;
            IO.filesystem.Watcher.FilesystemWatcherFactory.Set<IO.filesystem.windows.Watcher.WindowsFilesystemWatcher>();
            UsePlatform(new FakeForm<Utilities.Interfaces.ICloudStorage>().Form);
            UsePlatform(new FakeForm<Utilities.Interfaces.IShellExtensionsControl>().Form);
            DaldeNor.Singleton<LocalDiskSpaceMonitorManager>.Instance.Initialize(new FakeForm<IO.filesystem.Monitor.ILocalDiskSpaceMonitor>().Form);
            // Set before opening so the workspace gets its own log.
            Logging.LogManager.Initialize(new Logging.NLog.DashboardNLogManagerInitializer()); // as LoggingTask.init at the start: per-workspace logs
            // Named after the workspace so tests sharing home.Dir each get their own folder.
            pFolder = Directory.CreateDirectory(Path.Combine(home.Dir, workspace.Name)).FullName; // the folder the user picked
            // Its permissions, as log on fetches them for the account's workspaces (068 AccountTask).
            Assert.True(BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetPermissionsApiTask(account, workspace).send().Success);
            Assert.True(WorkspaceTask.getInstance().activateDirectory(workspace, pFolder));
            // The vault appears asynchronously after activation, so the helper waits for it before
            // handing the workspace back.
            WaitFor(() => VaultManager.GetAll().Any(v => v.WorkspaceName == workspace.Name), "the folder was opened as the workspace's vault");
            return workspace;
        }

        [Fact]
        public void Lock_and_unlock_an_item_from_its_screens()
        {
            var workspace = ImportedWorkspace(home, out string folder);
            string file = Path.Combine(folder, "plan.txt");
            File.WriteAllText(file, "v1");
            // Locking of files on disk goes to a FakeForm part, so only the server's record of the
            // lock changes.
            LockManager.Instance.Initialize(new IO.filesystem.windows.Locking.WindowsLockedPathFactory(new FakeForm<IO.Filesystem.IFilesystemLocking>().Form));
            // The lock screen's duration is answered as 60; other getters yield null.
            var lockScreen = new FakeForm<ILockItem> { Answer = (name, args) => name == "GetDuration" ? (object)60 : null };
            new LockItemController(GUIManager.createInvoker<ILockItem>(lockScreen.Form), new BelnoZo.Presentation.FormInfo.LockFormInfo(file));

            lockScreen.Raise("load");
            lockScreen.Raise("LockClicked");

            WaitFor(() => lockScreen.Called("Close"), "the lock screen closed after locking");
            // One lock is held on the server, stored under the file's path relative to the
            // workspace folder.
            var held = Assert.Single(home.Server.Store.ByName(workspace.Name).Locks.Values);
            Assert.Equal("plan.txt", held.Path);

            var unlockScreen = new FakeForm<IUnlockItem>();
            new UnlockItemController(GUIManager.createInvoker<IUnlockItem>(unlockScreen.Form), new BelnoZo.Presentation.FormInfo.UnlockFormInfo(file));
            unlockScreen.Raise("load"); // a lock of this location is released at once

            WaitFor(() => unlockScreen.Called("Close"), "the unlock screen closed after unlocking");
            Assert.Empty(home.Server.Store.ByName(workspace.Name).Locks);
            // Closed so the workspace's replica and watcher do not keep running into later tests.
            WorkspaceTask.getInstance().Close(workspace);
        }

        /// <summary>On the SyncProblemHandler screen the user picks a solution of type pType for the problem at pPath
        /// (pEdit: what the user sets on it) and clicks solve; the screen closes.</summary>
        private static void SolveOnScreen(IO.Path.IPath pPath, GUISyncProblemSolutionType pType, Action<ISyncProblemSolution> pEdit = null)
        {
            // Handed to the screen as GetSyncProblemsToSolve's answer; being the same dictionary
            // object, the solution added below is seen when solve is clicked.
            var chosen = new Dictionary<ISyncProblemSolution, IO.Path.IPath>();
            var screen = new FakeForm<ISyncProblemHandler> { Answer = (name, args) => name == "GetSyncProblemsToSolve" ? chosen : null };
            GUIManager.createController(GUIManager.createInvoker<ISyncProblemHandler>(screen.Form));

            try
            {
                screen.Raise("load");
                // The third argument of AddSyncProblem is the problem's relative path; waiting on
                // it picks this problem out of any others listed.
                WaitFor(() => screen.Called("AddSyncProblem", a => (string)a[2] == pPath.Relative), "the screen listed the problem with its solutions");
                // The sixth argument is the problem's solution list; exactly one of them must have
                // the wanted type.
                var solution = ((List<ISyncProblemSolution>)screen.Calls.First(c => c.Name == "AddSyncProblem" && (string)c.Args[2] == pPath.Relative).Args[5]).Single(s => s.Type == pType);
                pEdit?.Invoke(solution);
                chosen[solution] = pPath;
                screen.Raise("solveClicked");
                WaitFor(() => screen.Called("Close"), "the screen closed after solving");
            }
            finally
            {
                // Raised even when a wait failed, so the controller stops listening; the empty run
                // on the main switcher lets that closing finish before the test goes on.
                screen.Raise("closed", screen.Form); // as the toolkit reports the closed window; it reaches the controller on the main thread
                new Threading.TypeSafeVoidThreadSwitcher<int>(Threading.ThreadSwitcherFactory.MainSwitcher).run(_ => { }, 0);
            }
        }

        [Fact]
        public void Solve_a_sync_problem_from_the_SyncProblemHandler_screen()
        {
            var workspace = ImportedWorkspace(home, out _);
            var vault = VaultManager.GetVault(workspace.Name);
            // '?' is invalid in a Windows name, matching the InvalidCharacters error recorded
            // next.
            var path = vault.LocalReplica.PathFactory.CreateFromRelativePath("draft?.txt");
            vault.SyncProblems.AddSyncProblem(path, IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local); // as the sync engine (NewSyncJob) records it

            SolveOnScreen(path, GUISyncProblemSolutionType.Ignore);

            Assert.Empty(vault.SyncProblems.GetAll());
            // The Ignore solution leaves a temporary user ignore whose pattern is the problem's
            // relative path.
            Assert.Contains(vault.Ignores.GetUserIgnores(), i => i.Pattern == "draft?.txt" && i.UserIgnoreType == Ignores.UserIgnoreType.TempIgnore);
            WorkspaceTask.getInstance().Close(workspace);
        }

        [Fact]
        public void A_closed_SyncProblemHandler_screen_is_not_told_of_later_problems()
        {
            var workspace = ImportedWorkspace(home, out _);
            var vault = VaultManager.GetVault(workspace.Name);
            vault.SyncProblems.AddSyncProblem(vault.LocalReplica.PathFactory.CreateFromRelativePath("a?.txt"), IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local);
            var screen = new FakeForm<ISyncProblemHandler>();
            GUIManager.createController(GUIManager.createInvoker<ISyncProblemHandler>(screen.Form));
            screen.Raise("load");
            WaitFor(() => screen.Called("AddSyncProblem"), "the screen listed the problem");
            screen.Raise("closed", screen.Form); // the user closed the window
            new Threading.TypeSafeVoidThreadSwitcher<int>(Threading.ThreadSwitcherFactory.MainSwitcher).run(_ => { }, 0);
            // The record's size right after closing; a later problem must add nothing to it.
            int calls = screen.Calls.Count;

            vault.SyncProblems.AddSyncProblem(vault.LocalReplica.PathFactory.CreateFromRelativePath("b?.txt"), IO.NodeType.File, Problems.Sync.SyncError.InvalidCharacters, Problems.Sync.PathOrigin.Local);

            Assert.Equal(calls, screen.Calls.Count);
            WorkspaceTask.getInstance().Close(workspace);
        }

        [Fact]
        public void Renaming_a_remote_name_the_disk_cannot_hold_moves_it_on_the_server()
        {
            var workspace = ImportedWorkspace(home, out _);
            var vault = VaultManager.GetVault(workspace.Name);
            var stored = home.Server.Store.ByName(workspace.Name);
            lock (home.Server.Store.Gate)
                home.Server.Store.Put(stored, "a|b.txt", IO.NodeType.File, 0, 0, new byte[] { 1 }, "h1", Guid.Empty);
            var path = vault.LocalReplica.PathFactory.CreateFromRelativePath("a|b.txt");
            // Remote origin: the bad name came from the server, so a rename has to happen there.
            vault.SyncProblems.AddSyncProblem(path, IO.NodeType.File, Problems.Sync.SyncError.InvalidPathName, Problems.Sync.PathOrigin.Remote);

            // Picks the Rename solution and gives it the new name before solve is clicked.
            SolveOnScreen(path, GUISyncProblemSolutionType.Rename, s => ((IRenameSyncProblemSolution)s).NewFilename = "a-b.txt");

            Assert.Empty(vault.SyncProblems.GetAll());
            lock (home.Server.Store.Gate)
                Assert.Equal(new[] { "a-b.txt" }, stored.Nodes.Keys);
            WorkspaceTask.getInstance().Close(workspace);
        }
    }
}
