/*
 * Compares the stored roaming and local database versions with the client version at startup. It
 * refuses to run against a newer database and runs the upgrade when the versions differ. On
 * success it clears cached data, reapplies the stored Language setting and records both database
 * versions as the client version. Any failure or exception shows a message and calls
 * GUIManager.exit(false). A second method re-protects an account's SSL tunnel certificate under a
 * new password and saves the account.
 */
using System;
using ErrorHandling;
using Logging;
using DaldeNor;
using BelnoZo.Branding;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Upgrade;
using Utilities;

namespace BelnoZo.Presentation
{
    public class UpdateTask
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(UpdateTask));

        /// <summary>
        /// Returns true when the application may go on; when it returns false,
        /// GUIManager.exit(false) has already been called.
        /// </summary>
        public static bool run()
        {
            bool objRes;

            try
            {
                log.Info(string.Format("Client version: {0}, Roaming version: {1}, Local version: {2}", Settings.ClientVersion, Settings.RoamingDatabaseVersion, Settings.LocalDatabaseVersion));

                // Starts as true so that the branch where all versions are equal falls through to
                // the success path without setting it.
                objRes = true;

                // This is the safetynet for when a client for some reason degrades
                if (Settings.RoamingDatabaseVersion > Settings.ClientVersion ||
                    Settings.LocalDatabaseVersion > Settings.ClientVersion)
                {
                    MessageBox.show(string.Format(LocalizedStrings.UP_OutdatedClient, BrandSettings.AppDisplayName, Settings.CustomerSupportUrl));
                    log.Info("Client is older than the database");
                    objRes = false;
                }
                else if (Settings.RoamingDatabaseVersion == Settings.ClientVersion &&
                         Settings.LocalDatabaseVersion == Settings.ClientVersion)
                {
                    log.Info("No upgrade needed");
                    // no updates needed
                }
                else
                {
                    log.Info("Upgrade needed");

                    // Reached when neither stored version is newer but at least one is older; for
                    // example roaming 3, local 2 and client 3 lands here because of the local
                    // version.
                    objRes = new Upgrade.Upgrade().upgrade(Settings.RoamingDatabaseVersion, Settings.LocalDatabaseVersion);

                    if (!objRes)
                    {
                        MessageBox.show(string.Format(LocalizedStrings.UP_UpgradeFailed, BrandSettings.AppDisplayName, Settings.CustomerSupportUrl));
                    }
                }

                if (!objRes)
                {
                    GUIManager.exit(false);
                }
                else
                {
                    CachedFactory.clearCache();

                    Setting objSetting = SettingFactory.getInstance().getByName("Language");

                    // A missing Language setting leaves the culture as it is, and the culture is
                    // only reset when the stored value differs from the current one.
                    if (objSetting != null && Settings.Language != objSetting.Value)
                    {
                        Settings.Language = objSetting.Value;
                        GUIManager.setCulture(Settings.Language);
                    }

                    log.Info(string.Format("Setting roaming Database Version('{0}') to '{1}'", Settings.RoamingDatabaseVersion, Settings.ClientVersion));
                    // Both versions are written only on the success path. After a failed upgrade
                    // they still differ from the client version, so the next start enters the
                    // upgrade branch again.
                    Settings.RoamingDatabaseVersion = Settings.ClientVersion;
                    log.Info(string.Format("Setting local Database Version('{0}') to '{1}'", Settings.LocalDatabaseVersion, Settings.ClientVersion));
                    Settings.LocalDatabaseVersion = Settings.ClientVersion;

                    log.Info("Successfully upgraded the client");
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from logging, the upgrade and the settings writes. If the
                // throw happens before the version writes, the stored versions stay unchanged.
                MessageBox.show(string.Format(LocalizedStrings.UP_UpgradeFailed, BrandSettings.AppDisplayName, Settings.CustomerSupportUrl));
                Singleton<ErrorReportManager>.Instance.Report(LogCode.Migration, "An error occurred at Migration!", ex);
                log.Error(ex.Message);
                log.Info(ex.StackTrace);
                objRes = false;
                GUIManager.exit(false);
            }

            return objRes;
        }

        /// <summary>
        /// Written from its caller (KerberosLogonController, the v4.1.2 upgrade): an account that still holds the
        /// old password hash gets its SSL tunnel certificate protected with the new certificate password instead
        /// (opened with the hash, else with the installation's key), and the hash is dropped.
        /// </summary>
        public static void updateAccountToCertificates(Account pAccount, string pKey, string pNewPassword)
        {
            // SSLTunnelCert must hold Base64 text, otherwise the conversion throws to the caller
            // before anything is changed.
            byte[] arrCert = Convert.FromBase64String(pAccount.SSLTunnelCert);
            System.Security.Cryptography.X509Certificates.X509Certificate2 objCert;
            try
            {
                // The Exportable flag is needed so that the private key can be written out again
                // by Export below.
                objCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(arrCert, pAccount.Hash, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // If the key also fails to open the certificate, the exception goes to the caller
                // and the account is neither changed nor saved.
                objCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(arrCert, pKey, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            }
            pAccount.SSLTunnelCert = Convert.ToBase64String(objCert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12, pNewPassword));
            // The hash is cleared only after the re-protected certificate is stored on the
            // account, and Update then saves both changes together.
            pAccount.Hash = null;
            AccountFactory.getInstance().Update(pAccount);
        }
    }
}
