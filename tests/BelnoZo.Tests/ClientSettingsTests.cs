/*
 * Tests Settings over the shared client databases. It covers the server URLs built from the stored
 * host name, the location id kept in local.db, and applying batches of settings received from the
 * server. Settings is built on a ClientUnitOfWorkFactory after ClientHome.Use has set the database
 * folders and installed the OS credential crypter.
 */
using System;
using System.Linq;
using Client.Settings;
using ClientSettings = Client.Settings.Settings;
using DB.Client.Factory;
using DB.Client.UoW;
using Xunit;

namespace BelnoZo.Tests
{
    [Collection("ClientDatabases")]
    public class ClientSettingsTests
    {
        private readonly ClientSettings settings;

        public ClientSettingsTests()
        {
            ClientHome.Use();
            settings = new ClientSettings(new ClientUnitOfWorkFactory());
        }

        [Fact]
        public void ServerUrlsComeFromTheEncryptedHostNameTheStartStores()
        {
            using (var uow = new ClientRoamingUnitOfWork())
            {
                // Removes any host name another test left behind, so the next read starts from the
                // default value.
                uow.Settings.RemoveRange(uow.Settings.Find(s => s.Name == "ServerHostname").ToList());
                uow.Complete();
            }
            // A fresh database: the default name is stored in plain text, then decrypted.
            Assert.ThrowsAny<FormatException>(() => settings.ControllerApiUrl);

            using (var uow = new ClientRoamingUnitOfWork())
            {
                // Stores the host name encrypted with the settings' own CryptKey, so reading it
                // back decrypts cleanly.
                uow.Settings.UpdateSettingByName("ServerHostname", "127.0.0.1:8080", settings.CryptKey);
                uow.Complete();
            }
            Assert.Equal(new Uri("https://127.0.0.1:8080/ctrller/api.php"), settings.ControllerApiUrl);
            Assert.Equal(new Uri("https://127.0.0.1:8080/storage/api.php"), settings.StorageApiUrl);
        }

        [Fact]
        public void LocationIdIsKeptEncryptedInLocalDb()
        {
            var id = settings.LocationId;
            // A second Settings over the same databases reads the same id, so the id persists and
            // is not regenerated for each instance.
            Assert.Equal(id, new ClientSettings(new ClientUnitOfWorkFactory()).LocationId);
            // The stored value must not contain the id in plain text.
            using (var uow = new DB.Client.UoW.Local.ClientLocalUnitOfWork())
                Assert.DoesNotContain(id.ToString(), uow.LocalSettings.Find(s => s.Name == "LocationID").Single().Value);
        }

        [Fact]
        public void ServerSettingsAreAppliedTypedAndStored()
        {
            // Each Setting pairs a name with a string value. The properties read back as a Uri, a
            // bool, an int and a string.
            Assert.True(settings.ApplyClientSettings(new[]
            {
                new Setting("HomePageUrl", "https://home.test/"), new Setting("HidePurchase", "true"),
                new Setting("MaxSyncErrorCount", "7"), new Setting("AuthenticationType", "SAML")
            }));
            Assert.Equal(new Uri("https://home.test/"), settings.HomePageUrl);
            Assert.True(settings.HidePurchase);
            Assert.Equal(7, settings.MaxSyncErrorCount);
            Assert.Equal("SAML", settings.AuthenticationType);
            using (var uow = new ClientRoamingUnitOfWork())
                Assert.Equal("7", uow.Settings.GetOrUpdateSettingByName("MaxSyncErrorCount", "0"));
        }

        [Fact]
        public void AnUnknownSettingStopsTheBatchAndStoresNothing()
        {
            // The batch returns false at the unknown name. The setting before it is already
            // visible on the object, but nothing was written to the database.
            Assert.False(settings.ApplyClientSettings(new[] { new Setting("PathSyncMaximumPaths", "9"), new Setting("NoSuchSetting", "x") }));
            Assert.Equal(9, settings.PathSyncMaximumPaths);
            using (var uow = new ClientRoamingUnitOfWork())
                Assert.Empty(uow.Settings.Find(s => s.Name == "PathSyncMaximumPaths"));
        }
    }
}
