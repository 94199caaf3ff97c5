/*
 * Each test instance gets its own temporary directory for SQLite files of the client databases. A
 * test builds the schema through its context, writes through a unit of work and Complete, then
 * opens a second unit of work to read back. Reading through a second unit of work means the checks
 * see saved rows, not tracked entities. Dispose deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using DB.Client;
using DB.Client.Context;
using DB.Client.Context.Local;
using DB.Client.UoW;
using DB.Client.UoW.Local;
using DB.Data.Connection;
using Xunit;

namespace BelnoZo.Tests
{
    // The roaming and local client databases (035); the tree has no schema for them, so the tests create it from the model.
    public class DBClientTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dbc-" + Guid.NewGuid().ToString("N"));

        public DBClientTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            // An IOException while deleting is ignored so cleanup cannot fail a test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void Roaming_database_keeps_a_workspace_and_an_encrypted_setting()
        {
            var info = new SqliteInfo(Path.Combine(dir, "roaming.db"));
            using (var context = new ClientRoamingContext(info)) context.Database.EnsureCreated();
            var id = Guid.NewGuid();

            using (var uow = new ClientRoamingUnitOfWork(info))
            {
                uow.Workspaces.CreateWorkspace(id, "Docs", "My documents");
                uow.Settings.UpdateSettingByName("HostName", "sync.test", "key-1");
                uow.Complete();
            }

            using (var uow = new ClientRoamingUnitOfWork(info))
            {
                Assert.Equal(id.ToString(), uow.Workspaces.GetByName("Docs").ID);
                // The raw Value column must not hold the plain text. GetOrUpdateSettingByName
                // returns the stored "sync.test" with the same key instead of writing "other",
                // because the setting already exists.
                Assert.NotEqual("sync.test", uow.Settings.Find(s => s.Name == "HostName").Single().Value);
                Assert.Equal("sync.test", uow.Settings.GetOrUpdateSettingByName("HostName", "other", "key-1"));
            }
        }

        [Fact]
        public void Local_database_lists_only_active_acls()
        {
            var info = new SqliteInfo(Path.Combine(dir, "local.db"));
            using (var context = new ClientLocalContext(info)) context.Database.EnsureCreated();

            using (var uow = new ClientLocalUnitOfWork(info))
            {
                uow.Acls.Create(Guid.NewGuid(), "enc-key-1");
                // Only the second ACL is marked Active; the first keeps the status Create gives
                // it, and GetActiveAcls must return just the second.
                uow.Acls.Create(Guid.NewGuid(), "enc-key-2").Status = AclState.Active.ToString();
                uow.Complete();
            }

            using (var uow = new ClientLocalUnitOfWork(info))
                Assert.Equal("enc-key-2", Assert.Single(uow.Acls.GetActiveAcls()).WorkspaceKey);
        }
    }
}
