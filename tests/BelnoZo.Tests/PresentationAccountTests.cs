/*
 * Drives the account screens and the theft guard through their controllers. Each screen is a
 * FakeForm that answers getters, raises events and records calls. The tests run against the
 * BusinessHome fixture's databases and its server Store. Events are raised on the form while the
 * controller works in the background, so WaitFor polls the recorded calls or the server state
 * until the outcome shows. The server state is read and changed under Store.Gate. The factories'
 * cache is cleared when each test's instance is built and again when it is disposed, so each test
 * class sees only its own rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelnoZo.Business;
using BelnoZo.Presentation;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Xunit;
using static BelnoZo.Tests.PresentationTests;

namespace BelnoZo.Tests
{
    /// <summary>The account screens: add an account (known to the server or new), remove one; the theft guard: its computer description, the wipe of a stolen computer.</summary>
    [Collection("Table databases")]
    public class PresentationAccountTests : IClassFixture<BusinessHome>, IDisposable
    {
        private readonly BusinessHome home;

        /// <summary>
        /// xUnit builds a new instance for every test, so Use, the cache clear and the toolkit
        /// install run before each test, while the one BusinessHome fixture is shared by the whole
        /// class.
        /// </summary>
        public PresentationAccountTests(BusinessHome pHome)
        {
            home = pHome;
            home.Use();
            Utilities.CachedFactory.clearCache(); // the factories read this class's databases, not the rows other classes left
            TestToolkit.Install();
        }

        /// <summary>The accounts added here stay out of the next class's screens (its logon screen lists every account).</summary>
        public void Dispose() => Utilities.CachedFactory.clearCache();

        /// <summary>An account only the server knows yet.</summary>
        private string ServerAccount()
        {
            string email = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
            // The store is also reached by the client's background requests, so it is changed only
            // while holding Gate.
            lock (home.Server.Store.Gate)
                home.Server.Store.AddAccount(email, BusinessHome.Password, "Una", "Kay", true);
            return email;
        }

        [Fact]
        public void Add_an_existing_account_from_the_AddAccountWizard_screen()
        {
            string email = ServerAccount();
            // Getters are answered by method name: the address and the fixture's password for the
            // logon fields, and null for anything else.
            var screen = new FakeForm<IAddAccountWizard> { Answer = (name, args) => name == "GetEmailAddress" ? email : name == "GetPassword" ? BusinessHome.Password : null };
            // The controller is not kept in a variable; the events raised below reach it through
            // the invoker it was given.
            new AddAccountWizardController(GUIManager.createInvoker<IAddAccountWizard>(screen.Form), new AddAccountWizardFormInfo());

            screen.Raise("load");
            screen.Raise("continueClicked"); // the status is not known yet: the server is asked
            // The server is queried in the background, so the existing status is polled for before
            // continuing a second time.
            WaitFor(() => screen.Called("SetAccountStatus", a => (GUIAccountStatus)a[0] == GUIAccountStatus.existing), "the server knows the account");
            // With the status now existing, the second continue logs on with the password answer.
            screen.Raise("continueClicked");

            WaitFor(() => screen.Called("Close"), "the wizard closed once the account logged on");
            Account account = AccountFactory.getInstance().getByEmail(email);
            Assert.Equal(LogonStatus.LoggedOn, account.LogonStatus);
            // The roaming database holds exactly one row for the account, so adding it made no
            // duplicate.
            Assert.Equal(1L, BusinessHome.Scalar(home.Roaming, $"SELECT COUNT(*) FROM Account WHERE ID = '{account.ID}'"));
            // The token the client stored resolves on the server to the very same account object.
            Assert.Same(home.Server.Store.Accounts[email], home.Server.Store.ByToken(account.Token));
        }

        [Fact]
        public void Sign_up_a_new_account_from_the_AddAccountWizard_screen()
        {
            string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
            // Only the sign-up fields are answered: both password fields match, and the names are
            // what the server must record.
            var screen = new FakeForm<IAddAccountWizard> { Answer = (name, args) => name == "GetEmailAddress" ? email
                : name == "GetCreatePassword" || name == "GetConfirmedPassword" ? BusinessHome.Password : name == "GetFirstName" ? "Nia" : name == "GetLastName" ? "Roe" : null };
            new AddAccountWizardController(GUIManager.createInvoker<IAddAccountWizard>(screen.Form), new AddAccountWizardFormInfo());

            screen.Raise("load");
            screen.Raise("continueClicked");
            // A free address switches the wizard to the create status, so the second continue
            // signs up instead of logging on.
            WaitFor(() => screen.Called("SetAccountStatus", a => (GUIAccountStatus)a[0] == GUIAccountStatus.create), "the address is free to sign up");
            screen.Raise("continueClicked");

            WaitFor(() => screen.Called("Close"), "the wizard closed once the new account logged on");
            lock (home.Server.Store.Gate)
                Assert.Equal("Nia", home.Server.Store.Accounts[email].FirstName);
            Assert.Equal(LogonStatus.LoggedOn, AccountFactory.getInstance().getByEmail(email).LogonStatus);
        }

        [Fact]
        public void Remove_an_account_from_the_RemoveAccount_screen()
        {
            string email = ServerAccount();
            // The account is set up over the API rather than the wizard: a logon gives the token,
            // then the account info request succeeds, after which getByEmail finds the local
            // account.
            var logon = BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateLogonApiTask(email, BusinessHome.Password).send();
            Assert.True(BelnoZo.Business.API.ApiTaskFactory.getInstance().CreateGetAccountInfoApiTask(logon.Token, BusinessHome.Password, Accounts.AuthMethod.Password, true).send().Success);
            Account account = AccountFactory.getInstance().getByEmail(email);
            // The logon token is set on the local account so that the vault request below is made
            // as this account.
            account.Token = logon.Token;
            // A workspace owned by the account gives the removal an ACL and a workspace to clear.
            var created = new BelnoZo.Business.API.CreateVaultApiTask(account, "Own" + Guid.NewGuid().ToString("N").Substring(0, 6)).send();
            var workspace = WorkspaceTask.getInstance().CreateFromXml(created.ResponseXML, account); // the account's own workspace, known here only through its ACL
            UsePlatform(new FakeForm<Utilities.Interfaces.IShellExtensionsControl>().Form); // the OS part restarting the file manager's overlays
            // No answers are needed: the screen is only loaded and confirmed.
            var screen = new FakeForm<IRemoveAccount>();
            new RemoveAccountController(GUIManager.createInvoker<IRemoveAccount>(screen.Form), new RemoveAccountFormInfo(account));

            screen.Raise("load");
            screen.Raise("okClicked");

            WaitFor(() => screen.Called("Close"), "the screen closed after removing the account");
            // Removal clears the account from the factory, its roaming row, its ACLs and its own
            // workspace.
            Assert.Null(AccountFactory.getInstance().getByEmail(email));
            Assert.Equal(0L, BusinessHome.Scalar(home.Roaming, $"SELECT COUNT(*) FROM Account WHERE ID = '{account.ID}'"));
            Assert.Empty(AclFactory.getInstance().getByAccount(account));
            Assert.Null(WorkspaceFactory.getInstance().getByName(workspace.Name));
            // The server logout is polled for separately, after the screen has closed.
            WaitFor(() => { lock (home.Server.Store.Gate) return home.Server.Store.ByToken(logon.Token) == null; }, "the account logged out on the server");
        }

        [Fact]
        public void A_poll_answered_reported_stolen_wipes_the_local_data()
        {
            Account account = home.LogOn(); // its token polls
            foreach (Account on in AccountFactory.getInstance().getLoggedOnAccounts())
                on.LogonStatus = LogonStatus.LoggedOff; // no one logged on: the wipe alone (logging off is not checked here)
            // A vault created before the theft report gives an ACL whose status the wipe must
            // change.
            var created = new BelnoZo.Business.API.CreateVaultApiTask(account, "Kept" + Guid.NewGuid().ToString("N").Substring(0, 6)).send();
            var workspace = WorkspaceTask.getInstance().CreateFromXml(created.ResponseXML, account);
            UsePlatform(new FakeForm<Utilities.Interfaces.IMessageBox>().Form); // the OS part showing the notice
            // The server marks computers by this location ID, both in its Stolen list and in the
            // Shredded list checked at the end.
            Guid location = BelnoZo.Business.Settings.LocationID;
            lock (home.Server.Store.Gate)
                home.Server.Store.Stolen.Add(location); // the owner reported this computer stolen
            // The program's folders are shared by this test process: the wipe gets folders of its own.
            var folders = new[] { "_strConfigDir", "_strArchivesDir", "_strLocalDatabasePath" }.Select(n => typeof(BelnoZo.Business.Settings).GetField(n, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
            // The original values of the three private static fields are kept in the field order,
            // so the finally block can put each one back.
            object[] kept = folders.Select(f => f.GetValue(null)).ToArray();
            // The own paths are listed in the same order as the fields: the config folder, an
            // Archives folder inside it, and a local.db inside it. This means deleting the config
            // folder covers all three.
            string config = Directory.CreateDirectory(Path.Combine(home.Dir, "stolen")).FullName;
            string[] own = { config, Directory.CreateDirectory(Path.Combine(config, "Archives")).FullName, Path.Combine(config, "local.db") };
            // local.db is created empty so that the database path the field points at exists.
            File.WriteAllText(own[2], "");
            EventHandler wipe = (s, e) => new ReportStolenTask().ReportStolen(); // as the program's start (AppController) wires it
            // The handler is attached only around this poll and removed in finally, so later polls
            // in the process wipe nothing.
            BelnoZo.Business.API.BaseApiTask.ReportStolenHappend += wipe;
            try
            {
                // The paths are redirected inside try, so they are restored even if the poll
                // throws.
                for (int i = 0; i < folders.Length; i++) folders[i].SetValue(null, own[i]);
                // The server's answer to this poll reports the location stolen, which raises
                // ReportStolenHappend and runs the wipe handler.
                new BelnoZo.Business.API.PollApiTask(account).send();
            }
            finally
            {
                BelnoZo.Business.API.BaseApiTask.ReportStolenHappend -= wipe;
                for (int i = 0; i < folders.Length; i++) folders[i].SetValue(null, kept[i]);
            }

            // Checked after the paths were restored: the redirected config folder, with the
            // archives and database inside it, is gone.
            Assert.False(Directory.Exists(config), "the local data was removed");
            // The ACL is kept but marked SHREDDED rather than deleted.
            Assert.Equal(AclState.SHREDDED, AclFactory.getInstance().getByAccountAndWorkspace(account, workspace).Status);
            WaitFor(() => { lock (home.Server.Store.Gate) return home.Server.Store.Shredded.Contains(location); }, "the client told the server its data is gone");
        }

        [Fact]
        public void Save_the_computer_description_from_the_TheftGuardSettings_screen()
        {
            // The fixture's account is marked logged on and stored, so the controller finds a
            // logged-on account to save through.
            Account account = home.LogOn();
            account.LogonStatus = LogonStatus.LoggedOn;
            AccountFactory.getInstance().Update(account);
            string description = "Desk " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = new FakeForm<ITheftGuardSettings>();
            new TheftGuardSettingsController(GUIManager.createInvoker<ITheftGuardSettings>(screen.Form), new TheftGuardSettingsFormInfo(false, string.Empty, false));

            screen.Raise("load");
            // okClicked carries the new description as its argument. It must end up both in the
            // local settings and on the server.
            screen.Raise("okClicked", description);

            WaitFor(() => screen.Called("Close"), "the screen closed after saving");
            Assert.Equal(description, BelnoZo.Business.Settings.ComputerDescription);
            lock (home.Server.Store.Gate)
                Assert.Equal(description, home.Server.Store.Locations[BelnoZo.Business.Settings.LocationID]);
        }
    }
}
