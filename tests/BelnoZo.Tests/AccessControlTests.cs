/*
 * Tests how PathPermissionUpdater loads a workspace's grants from the client roaming database into
 * an ACL, lowers them for logged-off accounts, and replaces them through Update, and that
 * PermissionManager keeps one updater per workspace name. Each test stores its own rows through
 * StoreWorkspace under a workspace name of its own, so rows left by other tests in the shared
 * database files never match. The Accounts fake tells the updater which accounts are logged on or
 * off, and a test can change its lists between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccessControl;
using AccessControl.Client.Path;
using DB.Client.UoW;
using SyncLib.DB;
using Xunit;
using DBPermission = DB.Client.Entity.Permission;

namespace BelnoZo.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests never use the shared
    /// client database files at the same moment.
    /// </summary>
    [Collection("ClientDatabases")]
    public class AccessControlTests
    {
        private readonly IO.Path.IRelativePathFactory paths = new IO.filesystem.unix.mac.Path.MacRelativePathFactory();
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets new account IDs and a new
        /// workspace name.
        /// </summary>
        private readonly Guid alice = Guid.NewGuid(), bob = Guid.NewGuid();
        private readonly string workspace = "ws-" + Guid.NewGuid().ToString("N");
        private readonly Accounts loggedOn = new Accounts();

        public AccessControlTests() => ClientHome.Use();

        /// <summary>
        /// Returns its live lists rather than copies, so accounts a test moves after the updater is
        /// built are seen when the filters run again.
        /// </summary>
        private class Accounts : IAccountIDProvider
        {
            public List<Guid> On = new List<Guid>(), Off = new List<Guid>();
            public IEnumerable<Guid> GetLoggedOnAccountIDs() => On;
            public IEnumerable<Guid> GetLoggedOffAccountIDs() => Off;
        }

        /// <summary>
        /// Creates one workspace row with a new ID and one Permission row per grant, all saved
        /// together by Complete, and returns the ID. Every row gets Status "Guest" and AllowInvite
        /// "True", and the access names are stored exactly as given.
        /// </summary>
        private Guid StoreWorkspace(params (Guid account, string path, string access)[] grants)
        {
            var id = Guid.NewGuid();
            using (var uow = new ClientRoamingUnitOfWork())
            {
                uow.Workspaces.CreateWorkspace(id, workspace, "Label");
                foreach (var (account, path, access) in grants)
                    uow.Permissions.Add(new DBPermission
                    {
                        AccountID = account.ToString(), WorkspaceID = id.ToString(), Path = path,
                        AccessType = access, Status = "Guest", AllowInvite = "True"
                    });
                uow.Complete();
            }
            return id;
        }

        [Fact]
        public void WorkspaceAclFromRoamingDbGrantsAndDeniesPaths()
        {
            StoreWorkspace((alice, "docs", "WRITE"), (bob, "docs/private", "READ")); // names the business layer stores
            loggedOn.On.Add(alice);
            loggedOn.Off.Add(bob);
            using (var updater = new PathPermissionUpdater(workspace, paths, loggedOn, 0.1))
            {
                updater.Load();
                // Alice is logged on with WRITE on "docs", so "docs/a.txt" reads as Allow. Bob is
                // logged off with READ on "docs/private", and the test expects
                // "docs/private/b.txt" to read as Read, not as Allow from Alice's grant on the
                // enclosing "docs".
                Assert.True(updater.IsValid());
                var acl = updater.PathPermissionInstance;
                Assert.True(acl.HasPermissionForPath(paths.Create("docs/a.txt")));
                Assert.Equal(AccessType.Allow, acl.HighestAccessType(paths.Create("docs/a.txt")));
                Assert.Equal(AccessType.Read, acl.HighestAccessType(paths.Create("docs/private/b.txt")));
                // Both rows store AllowInvite "True", yet the test expects invites only on "docs",
                // which is Alice's logged-on grant.
                Assert.False(acl.AllowInvite(paths.Create("docs/private")));
                Assert.True(acl.AllowInvite(paths.Create("docs")));
                Assert.False(acl.HasPermissionForPath(paths.Create("music")));
                Assert.Equal(AccessType.None, acl.HighestAccessType(paths.Create("music"))); // the no-access 007 and 065 check for
            }
        }

        /// <summary>
        /// FULL for a logged-off account is expected to read as Read. After Alice moves to the
        /// logged-on list, ApplyAccesFilters alone, with no new Load, must raise it to Allow.
        /// </summary>
        [Fact]
        public void LoggedOffAllowIsLoweredToRead()
        {
            StoreWorkspace((alice, "docs", "FULL"));
            loggedOn.Off.Add(alice);
            using (var updater = new PathPermissionUpdater(workspace, paths, loggedOn, 0.1))
            {
                updater.Load();
                Assert.Equal(AccessType.Read, updater.PathPermissionInstance.HighestAccessType(paths.Create("docs")));
                loggedOn.Off.Clear();
                loggedOn.On.Add(alice);
                updater.ApplyAccesFilters();
                Assert.Equal(AccessType.Allow, updater.PathPermissionInstance.HighestAccessType(paths.Create("docs")));
            }
        }

        [Fact]
        public void UpdateStoresNewGrantsAndRemovesTheAccountsOthers()
        {
            var ws = StoreWorkspace((alice, "docs", "ReadWrite"));
            loggedOn.On.Add(alice);
            var updater = new PathPermissionUpdater(workspace, paths, loggedOn, 0.1);
            updater.Load();
            // The new data names only "music" for Alice, so her stored "docs" grant comes back as
            // Removed.
            var result = updater.Update(Data(ws, "music", "PreviewOnly"));
            Assert.Equal("music", Assert.Single(result.New).Path.Path);
            Assert.Equal("docs", Assert.Single(result.Removed).Path.Path);

            // A second updater loading from the database shows that Update saved the change and
            // did not only change the first updater's ACL.
            var reloaded = new PathPermissionUpdater(workspace, paths, loggedOn, 0.1);
            reloaded.Load();
            Assert.True(reloaded.PathPermissionInstance.HasPermissionForPath(paths.Create("music"), SearchOptions.ExactMatch));
            Assert.False(reloaded.PathPermissionInstance.HasPermissionForPath(paths.Create("docs"), SearchOptions.ExactMatch));
            Assert.Equal(AccessType.Read, reloaded.PathPermissionInstance.HighestAccessType(paths.Create("music")));
            // The grant was passed in as "PreviewOnly" and is expected to be stored as "ReadOnly"
            // and to read as Read.
            using (var uow = new ClientRoamingUnitOfWork()) // stored under the name the business layer reads
                Assert.Equal("ReadOnly", uow.Permissions.Find(p => p.WorkspaceID == ws.ToString() && p.Path == "music").Single().AccessType);
        }

        [Fact]
        public void UnknownWorkspaceEndsTheLoadInItsExceptionState()
        {
            var updater = new PathPermissionUpdater("no-such-" + workspace, paths, loggedOn, 0.1);
            Exception error = null;
            // The handler is attached before Load so that it catches the exception the Loaded
            // event carries.
            updater.Loaded += (s, e) => error = e.Exception;
            updater.Load();
            Assert.NotNull(error);
            Assert.False(updater.IsValid());
            Assert.Equal(DaldeNor.LoadState.Exception, updater.LoadingState.Single().State);
        }

        [Fact]
        public void PermissionManagerKeepsOneUpdaterPerWorkspace()
        {
            var manager = AccessControl.Client.PermissionManager.Instance;
            manager.Initialize(paths);
            var first = manager.CreatePermissionUpdaterIfNotExists(workspace, loggedOn, 0.1);
            // The second call passes 5 instead of 0.1 and still gets the first updater back, so a
            // later call does not replace an updater that already exists.
            Assert.Same(first, manager.CreatePermissionUpdaterIfNotExists(workspace, loggedOn, 5));
            Assert.True(manager.TryGetPermissionUpdater(workspace, out var found) && found == first);
            Assert.False(manager.TryGetPermissionUpdater("no-such-" + workspace, out _));
        }

        /// <summary>
        /// Builds update input for Alice from a row that is never saved, with AllowInvite left
        /// unset, wrapped as ClientPermission and then PermissionInfo.
        /// </summary>
        private PathPermissionUpdater.PermissionData Data(Guid ws, string path, string access)
        {
            var row = new DBPermission
            {
                AccountID = alice.ToString(), WorkspaceID = ws.ToString(), Path = path,
                AccessType = access, Status = "Guest"
            };
            return new PathPermissionUpdater.PermissionData
            {
                AccountID = alice,
                Permission = new PermissionInfo(new AccessControl.Client.ClientPermission(paths, row))
            };
        }
    }
}
