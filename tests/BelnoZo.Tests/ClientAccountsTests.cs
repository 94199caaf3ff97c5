/*
 * Exercises ClientAccounts against the client's roaming and local databases. StoreAccount writes
 * one account's rows, and each test then loads, confirms or logs on that account and checks what
 * ClientAccounts reports. Every test instance gets a fresh Guid and an email built from it, so
 * rows other tests leave in the shared databases never match. The constructor calls ClientHome.Use
 * before any unit of work opens, because that call sets the database folders, the loggers and the
 * OS credential crypter that StoreAccount's encryption uses. The logon tests build a second
 * ClientAccounts that talks to a LoopbackApi instead of the default instance's null logon API.
 */
using System;
using System.Linq;
using Client.Accounts;
using Client.Accounts.Providers;
using Client.Logon;
using ClientAPI;
using ClientAPI.Account;
using ClientAPI.Client.Providers;
using ClientAPI.Logon;
using ClientAPI.Client.Polling;
using DB.Client.UoW;
using DB.Client.UoW.Local;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>
    /// Other classes open the same database files, and this collection keeps those tests from
    /// running in parallel with these.
    /// </summary>
    [Collection("ClientDatabases")]
    public class ClientAccountsTests
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly string email;
        private readonly ClientAccounts accounts;

        public ClientAccountsTests()
        {
            ClientHome.Use();
            // The "N" format gives 32 hex digits with no hyphens, so each test instance has an
            // address of its own.
            email = id.ToString("N") + "@mail.test";
            // Tests that only load and update stored rows can use a null logon API. LogOn builds
            // its own instance with a working one.
            accounts = NewAccounts(null);
        }

        private static ClientAccounts NewAccounts(ILogonApi logonApi)
        {
            var log = Logging.LogManager.GetClassLogger(typeof(ClientAccountsTests));
            return new ClientAccounts(log, new AccountApi(Guid.NewGuid(), new Version(1, 0)),
                new ApiPoller(null, 60, Guid.NewGuid(), new Version(1, 0)), new LogonController(logonApi, log));
        }

        /// <summary>
        /// Writes the account to two databases under the same id. The local row holds only the
        /// optional encrypted password, and the roaming row holds the profile fields. Passing a
        /// password makes the account a remember-me account, which LogOn depends on.
        /// </summary>
        private void StoreAccount(bool trial, string password = null)
        {
            using (var local = new ClientLocalUnitOfWork())
            {
                // Remember-me: the password kept encrypted with the OS credential.
                local.Accounts.CreateAccount(id).PwdEnc = password == null ? null : Encryption.Crypter.encryptWithOSCredential(password);
                local.Complete();
            }
            using (var roaming = new ClientRoamingUnitOfWork())
            {
                var row = roaming.Accounts.CreateAccount(id, "Alice");
                row.Email = email;
                row.ServerUserName = "srv-" + id.ToString("N");
                // The first test expects these strings to come back as Accounts.AuthMethod.Saml
                // and Accounts.SamlType.Basic.
                row.AuthMethod = "Saml";
                row.SamlType = "Basic";
                row.Trial = trial;
                roaming.Complete();
            }
        }

        [Fact]
        public void StoredAccountIsLoadedWithItsWorkspaces()
        {
            StoreAccount(trial: true);
            var workspace = "ws-" + id.ToString("N");
            using (var roaming = new ClientRoamingUnitOfWork())
            {
                var ws = roaming.Workspaces.CreateWorkspace(Guid.NewGuid(), workspace, "Docs");
                foreach (var path in new[] { "docs", "music" })
                    roaming.Permissions.Add(new DB.Client.Entity.Permission { AccountID = id.ToString(), WorkspaceID = ws.ID, Path = path, AccessType = "ReadWrite" });
                roaming.Complete();
            }

            accounts.Load();
            var account = accounts.GetAccountByEmail(email);
            Assert.Equal(id, account.ID);
            Assert.True(account.IsTrial);
            Assert.Equal(Accounts.AuthMethod.Saml, account.AuthMethod);
            Assert.Equal(Accounts.SamlType.Basic, account.SamlType);
            Assert.False(account.IsLoggedOn);
            // The account has not logged on, so the id provider lists it among the logged-off
            // accounts.
            Assert.Contains(id, new ClientAccountIDProvider(accounts).GetLoggedOffAccountIDs());
            Assert.Equal(new[] { "docs", "music" }, accounts.GetPathPermissionsForWorkspace(workspace).OrderBy(p => p));
            // An unknown workspace name gives an empty result, not an exception.
            Assert.Empty(accounts.GetPathPermissionsForWorkspace("no-such-" + workspace));
        }

        [Fact]
        public void ConfirmationAndTrialEndAreWrittenToTheRoamingRow()
        {
            StoreAccount(trial: true);
            accounts.Load();
            Assert.True(accounts.Confirm(id));
            // A random id matches no loaded account, so Confirm returns false.
            Assert.False(accounts.Confirm(Guid.NewGuid()));
            Assert.True(accounts.GetAccountById(id).EndTrial());

            // A new ClientAccount for the same id is expected to show the confirmed flag and the
            // ended trial. This checks that Confirm and EndTrial reached the stored row and did
            // not only change the loaded object.
            var reloaded = new ClientAccount(id, email, null, "srv", "", "");
            Assert.True(reloaded.IsConfirmed);
            Assert.False(reloaded.IsTrial);
        }
    
        /// <summary>
        /// Shared by both logon tests. It stores a remember-me account with a password, serves the
        /// given reply and logs on only that account. It checks that the decrypted password went
        /// out in the form and that the returned object is the one the collection holds.
        /// </summary>
        private IClientAccount LogOn(string reply)
        {
            StoreAccount(trial: false, password: "s3cret");
            using (var server = new LoopbackApi(reply))
            {
                var withServer = NewAccounts(new LogonApi(new RequestFactory(server.Uri), new ClientApiEncryptionProvider()));
                // GetRememberMeLocalAccounts can return accounts that other tests left in the
                // shared database, so the list is filtered to this id before logging on.
                var account = withServer.Logon(withServer.GetRememberMeLocalAccounts().Where(a => a.ID == id)).Single();
                Assert.Contains("Password=s3cret", server.LastForm);
                Assert.Same(account, withServer.GetAccountById(id));
                return account;
            }
        }

        [Fact]
        public void RememberedAccountLogsOnWithItsStoredPassword()
        {
            var account = LogOn("<Response><Status>Success</Status><Message>ok</Message><Token>T-1</Token></Response>");
            Assert.True(account.IsLoggedOn);
            Assert.Equal("T-1", account.Token);
            Assert.Equal("", account.CryptKey); // no client certificate stored yet
        }

        [Fact]
        public void ExpiredAccountStaysLoggedOff()
        {
            // The AccountExpired status does not throw; it produces an account that stays logged
            // off.
            Assert.False(LogOn("<Response><Status>AccountExpired</Status><Message>expired</Message></Response>").IsLoggedOn);
        }
    }
}
