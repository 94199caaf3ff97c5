/*
 * Implements ISettings from three sources: constants, values read from a local or roaming settings
 * store on every access, and properties filled at runtime by ApplyClientSettings. Store-backed
 * getters pass a default to GetOrUpdateSettingByName and fall back to a hard-coded value when the
 * stored text does not parse. ApplyClientSettings matches each Setting key to a property by
 * reflection, converts the value, sets the property and then writes the raw text to the roaming
 * store, calling Complete only after the whole batch succeeds. Properties in the ApplySettings
 * region hold their type defaults (null, false, 0) until that method runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Logging;
using Messaging.Enum;
using DB.Client.Factory;
using DB.Client.UoW;
using BelnoZo.Branding;
using DB.Client.UoW.Local;

namespace Client.Settings
{
    public class Settings : ISettings
    {
        static readonly ILog log = LogManager.GetClassLogger(typeof(Settings));

        /// <summary>
        /// Used only by ApplyClientSettings; the property getters construct their own
        /// ClientLocalUnitOfWork or ClientRoamingUnitOfWork objects instead.
        /// </summary>
        readonly IClientUnitOfWorkFacory unitOfWorkFacory;

        public Settings(IClientUnitOfWorkFacory unitOfWorkFacory)
        {
            this.unitOfWorkFacory = unitOfWorkFacory;
        }

        /// <summary>
        /// Applies the pairs in order inside one roaming unit of work and returns false at the
        /// first pair that throws, so later pairs are neither set nor written.
        /// </summary>
        public bool ApplyClientSettings(IEnumerable<Setting> settings)
        {
            Type thisType = this.GetType();

            using (var uow = unitOfWorkFacory.GetRoamingUnitOfWork())
            {
                foreach (var item in settings)
                {
                    try
                    {
                        Uri uriResult;

                        if (Uri.TryCreate(item.Value.ToString(), UriKind.Absolute, out uriResult))
                        {
                            // GetProperty returns null when no public property has this name, and
                            // the call on null then throws. A read-only computed property such as
                            // HostName has no setter, so SetValue throws. Either case is caught
                            // below.
                            thisType.GetProperty(item.Key).SetValue(this, uriResult);
                        }
                        else
                        {
                            bool boolResult;
                            if (Boolean.TryParse(item.Value.ToString(), out boolResult))
                            {
                                thisType.GetProperty(item.Key).SetValue(this, boolResult);
                            }
                            else
                            {
                                int intResult;
                                if (Int32.TryParse(item.Value.ToString(), out intResult))
                                {
                                    thisType.GetProperty(item.Key).SetValue(this, intResult);
                                }
                                else
                                {
                                    thisType.GetProperty(item.Key).SetValue(this, item.Value);
                                }
                            }
                        }

                        // The value is written only after the property was set, so a pair that
                        // could not be applied is never written to the store.
                        uow.Settings.UpdateSettingByName(item.Key, item.Value.ToString());
                    }
                    catch (Exception ex)
                    {
                        log.Debug(string.Format("{0} {1}", item.Key, item.Value), ex);

                        // Returning here skips the uow.Complete call below for the whole batch.
                        return false;
                    }
                }

                uow.Complete();
            }

            return true;
        }

        public Uri ControllerApiUrl
        {
            get
            {
                return new Uri("https://" + HostName + "/ctrller/api.php");
            }
        }

        public Uri StorageApiUrl
        {
            get
            {
                return new Uri("https://" + HostName + "/storage/api.php");
            }
        }

        public Guid LocationId
        {
            get
            {
                string locationId;

                using (var uow = new ClientLocalUnitOfWork())
                {
                    // A new Guid string is generated as the fallback argument on every read.
                    locationId = uow.LocalSettings.GetOrUpdateSettingByName("LocationID", Guid.NewGuid().ToString());
                    uow.Complete();
                }

                // new Guid throws a FormatException if the stored text is not in a GUID format.
                return new Guid(locationId);
            }
        }

        public Version ClientVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        public LocationType LocationType
        {
            get
            {
                return LocationType.Computer;
            }
        }

        public string ComputerDescription
        {
            get
            {
                string computerDescription;

                using (var uow = new ClientLocalUnitOfWork())
                {
                    // Falls back to the machine name as the default description.
                    computerDescription = uow.LocalSettings.GetOrUpdateSettingByName("ComputerDescription", Environment.MachineName);

                    uow.Complete();
                }

                return computerDescription;
            }
        }

        public MessageFormat MessageFormat
        {
            get
            {
                return MessageFormat.Json;
            }
        }

        public string HostName
        {
            get
            {
                using (var uow = new ClientRoamingUnitOfWork())
                {
                    // CryptKey is passed as the third argument here, unlike the other store
                    // lookups.
                    return uow.Settings.GetOrUpdateSettingByName("ServerHostname", "sync-server.example", CryptKey);
                }
            }
        }

        public bool IsServiceLocationSubscriptionSet
        {
            get
            {
                using (var uow = new ClientRoamingUnitOfWork())
                {
                    bool value;
                    // Text that does not parse, such as "yes", is read as false; bool.TryParse
                    // ignores case, so the "True" and "False" text written by the setter reads
                    // back correctly.
                    if (!bool.TryParse(uow.Settings.GetOrUpdateSettingByName("IServiceLocationSubscriptionSet", false.ToString()), out value))
                    {
                        value = false;
                    }

                    return value;
                }
            }

            set
            {
                using (var uow = new ClientRoamingUnitOfWork())
                {
                    uow.Settings.UpdateSettingByName("IServiceLocationSubscriptionSet", value.ToString());

                    uow.Complete();
                }
            }
        }

        public string LocalDataPath
        {
            get
            {
                // Exposed only on this class rather than on ISettings; it is the root for
                // LogDirectory.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BrandSettings.AppName);
            }
        }

        public string DorneVioLogFile
        {
            get
            {
                // Joined with a literal backslash, giving the path LocalDataPath\Logs\log.txt.
                return this.LogDirectory + @"\log.txt";
            }
        }

        public string LogDirectory
        {
            get
            {
                return Path.Combine(this.LocalDataPath, "Logs");
            }
        }

        public string CryptKey
        {
            get
            {
                return "CRYPT_KEY_PLACEHOLDER";
            }
        }

        public int DefaultAutoSyncInterval
        {
            get
            {
                using (var uow = new ClientLocalUnitOfWork())
                {
                    var interval = uow.LocalSettings.GetOrUpdateSettingByName("DefaultAutoSyncInterval", "5");

                    uow.Complete();

                    int result;
                    // Stored text that does not parse, for example "abc", yields the fallback 5,
                    // which matches the default passed above.
                    if (Int32.TryParse(interval, out result))
                    {
                        return result;
                    }

                    return 5;
                }
            }
        }

        public double PollInterval
        {
            get
            {
                using (var uow = new ClientLocalUnitOfWork())
                {
                    var interval = uow.LocalSettings.GetOrUpdateSettingByName("PollInterval", "300000");

                    uow.Complete();

                    double result;
                    // Parsing uses the current culture, so the stored text must match that
                    // culture's number format; otherwise the fallback 300000 is returned.
                    if (Double.TryParse(interval, out result))
                    {
                        return result;
                    }

                    return 300000;
                }
            }
        }

        #region ApplySettings
        /// <summary>
        /// The private setters in this region are assigned only through the reflection calls in
        /// ApplyClientSettings, so the property names must match the Setting keys exactly.
        /// </summary>
        public bool SingleAccountMode { get; private set; }

        public Uri AutoUpdateUrl { get; private set; }

        public Uri RemoteVersionUrl { get; private set; }

        public Uri DefaultPipeUrl { get; private set; }

        public Uri SecureLogUrl { get; private set; }

        public Uri SecureLogSenderUrl { get; private set; }

        public Uri ForgotPasswordUrl { get; private set; }

        public Uri BuyWorkspaceUrl { get; private set; }

        public Uri MyDorneVioUrl { get; private set; }

        public Uri HomePageUrl { get; private set; }

        public Uri TermsOfServiceURL { get; private set; }

        public Uri SupportWebsite { get; private set; }

        public Uri WorkspaceCreationDisabledUrl { get; private set; }

        public Uri ConflictFAQUrl { get; private set; }

        public Uri UnableToMountFAQUrl { get; private set; }

        public Uri LocalFileNameTooLongFAQUrl { get; private set; }

        public Uri ServerDiskQuotaExceededFAQUrl { get; private set; }

        public Uri ActionRequiredFAQUrl { get; private set; }

        public Uri DuplicateFileNamesFAQUrl { get; private set; }

        public Uri DeleteWorkspaceFAQUrl { get; private set; }

        public Uri ConfirmEmailAddressFAQUrl { get; private set; }

        public Uri LocalDiskSpaceWarningFAQUrl { get; private set; }

        public Uri InvalidCharactersFAQUrl { get; private set; }

        public Uri PathTooLongFAQUrl { get; private set; }

        public Uri WhatsNewURL { get; private set; }

        public Uri ActiveDirectoryAddressBookHelpUrl { get; private set; }

        public Uri ActivateMessageQueueFAQUrl { get; private set; }

        public Uri CustomerSupportUrl { get; private set; }

        public Uri LockingFAQUrl { get; private set; }

        public int MaxSyncErrorCount { get; private set; }

        public int PathSyncMaximumPaths { get; private set; }

        public int MaxFilePathSyncErrorCount { get; private set; }

        public string AuthenticationType { get; private set; }

        public bool EnableAccountCreation { get; private set; }

        public bool EnableWorkspaceCreation { get; private set; }

        public bool HidePurchase { get; private set; }
        #endregion
    }
}
