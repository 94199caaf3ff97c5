/*
 * Tests that user ignore patterns added through ClientIgnores are stored per workspace in the
 * roaming database. It also checks that IgnoreFilter matches them together with the system
 * patterns. Each test instance creates its own workspace row in the constructor, because
 * ClientIgnores refuses a workspace name with no row. The tests read results through a new
 * ClientIgnores, which shows the changes reached the database and not only the in-memory list.
 */
using System;
using System.Linq;
using Client.Ignores;
using DB.Client.UoW;
using Ignores;
using Xunit;

namespace BelnoZo.Tests
{
    [Collection("ClientDatabases")]
    public class ClientIgnoresTests
    {
        private readonly string workspace = "ws-" + Guid.NewGuid().ToString("N");

        public ClientIgnoresTests()
        {
            ClientHome.Use();
            using (var uow = new ClientRoamingUnitOfWork())
            {
                uow.Workspaces.CreateWorkspace(Guid.NewGuid(), workspace, "Label");
                uow.Complete();
            }
        }

        /// <summary>
        /// Builds a filter from both pattern lists. By default Filter checks both lists; with
        /// FilterMode.System it checks only the system list.
        /// </summary>
        private static IgnoreFilter FilterOf(ClientIgnores ignores) =>
            new IgnoreFilter(ignores.GetSystemIgnorePatterns().ToList(), ignores.GetUserIgnorePatterns().ToList());

        [Fact]
        public void AddedIgnoresAreStoredAndMatched()
        {
            var ignores = new ClientIgnores(workspace, new SystemIgnores());
            ignores.AddUserIgnore("*.bak", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);

            var reloaded = new ClientIgnores(workspace, new SystemIgnores());
            // A Name ignore is rendered as "Name" followed by the pattern, for example "Name
            // *.bak".
            Assert.Equal("Name *.bak", Assert.Single(reloaded.GetUserIgnores()).GetUnisonPattern());
            var filter = FilterOf(reloaded);
            Assert.True(filter.Filter("report.bak"));
            // Thumbs.db was never added by the test, so it is matched by the system patterns.
            Assert.True(filter.Filter("Thumbs.db"));
            Assert.False(filter.Filter("report.txt"));
            // Only system patterns count in FilterMode.System, so the user pattern *.bak no longer
            // matches.
            Assert.False(filter.Filter("report.bak", FilterMode.System));
        }

        [Fact]
        public void DeactivatingAndRemovingIsKeptInTheDatabase()
        {
            var ignores = new ClientIgnores(workspace, new SystemIgnores());
            ignores.AddUserIgnore("/tmp/", UserIgnoreType.TempIgnore, UnisonIgnoreType.Path);
            ignores.AddUserIgnore("*.log", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);
            Assert.True(ignores.UpdateUserIgnore("/tmp/", false));
            // The Path ignore's leading slash is dropped in its rendered pattern. The assert also
            // expects entries to come back in the order they were added.
            Assert.Equal("Path tmp/", ignores.GetUserIgnores().First().GetUnisonPattern());
            Assert.True(ignores.RemoveUserIgnore("*.log"));
            // A second removal finds nothing and returns false.
            Assert.False(ignores.RemoveUserIgnore("*.log"));

            var reloaded = new ClientIgnores(workspace, new SystemIgnores());
            Assert.False(Assert.Single(reloaded.GetUserIgnores()).Active);
        }

        [Fact]
        public void ChangesByPatternStayInTheirWorkspace()
        {
            // A second workspace holds the same two patterns. This checks that remove and update
            // change only this workspace's rows.
            var other = "ws-" + Guid.NewGuid().ToString("N");
            using (var uow = new ClientRoamingUnitOfWork())
            {
                uow.Workspaces.CreateWorkspace(Guid.NewGuid(), other, "Other");
                uow.Complete();
            }
            new ClientIgnores(other, new SystemIgnores()).AddUserIgnore("*.tmp", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);
            new ClientIgnores(other, new SystemIgnores()).AddUserIgnore("*.old", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);
            var ignores = new ClientIgnores(workspace, new SystemIgnores());
            ignores.AddUserIgnore("*.tmp", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);
            ignores.AddUserIgnore("*.old", UserIgnoreType.QuickIgnore, UnisonIgnoreType.Name);

            Assert.True(ignores.RemoveUserIgnore("*.tmp"));
            Assert.True(ignores.UpdateUserIgnore("*.old", false));

            var kept = new ClientIgnores(other, new SystemIgnores()).GetUserIgnores().ToList();
            Assert.Equal(new[] { "*.old", "*.tmp" }, kept.Select(i => i.Pattern).OrderBy(p => p));
            Assert.All(kept, i => Assert.True(i.Active));
        }

        [Fact]
        public void UnknownWorkspaceIsRefused()
        {
            // ThrowsAny accepts any exception type, so the test does not fix which one is thrown.
            Assert.ThrowsAny<Exception>(() => new ClientIgnores("no-such-" + workspace, new SystemIgnores()));
        }
    }
}
