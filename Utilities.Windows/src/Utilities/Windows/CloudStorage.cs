/*
 * Registers a workspace as a cloud storage location for the current user by writing registry keys,
 * and removes those keys again. RegisterDriveAsCloudStorage writes the Office Common\Cloud Storage
 * entry first. It then writes a ServicesCatalog entry per supported Office version and a
 * connection entry per existing Office identity. When the OS reports major version 10 or more, it
 * also writes an Explorer CLSID and a desktop namespace entry that point at the drive.
 * RemoveDriveAsCloudStorage deletes paths built from the same format strings, so the two sides
 * must change together. Both public methods catch and log every exception, so a failure leaves
 * whatever keys were already written or deleted.
 */
using Logging;
using Microsoft.Win32;
using System;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class CloudStorage : ICloudStorage
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(Drive));

        /// <summary>
        /// Each entry becomes the {0} segment of
        /// Software\Microsoft\Office\{0}\Common\ServicesManagerCache\ServicesCatalog. Enable and
        /// Disable loop over this same array, so a version added here is both written and deleted.
        /// The Identities paths below are always built with 16.0 regardless of this array.
        /// </summary>
        private string[] supportedVersions = new string[] { "16.0" };

        /// <summary>
        /// The same workspaceID names every key: it is used raw in the Office paths and inside
        /// braces in the Explorer ones. For workspaceID abc, the keys are ...\Cloud Storage\abc and
        /// Software\Classes\CLSID\{abc}. driveLetter ends up as LocalFolderRoot, as ServiceUrl in
        /// the catalog entry and as TargetFolderPath for Explorer.
        /// </summary>
        public void RegisterDriveAsCloudStorage(string workspaceID, string workspaceLabel, string appName,
            string appIconURL, string learnmoreURL, string myURL, string driveLetter, string assemblyLocation)
        {
            try
            {
                // CreateSubKey opens the key if it already exists, so registering the same
                // workspace again overwrites its values instead of failing.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(
                        string.Format(@"Software\Microsoft\Office\Common\Cloud Storage\{0}", workspaceID));
                // For appName Docs and workspaceLabel Team, DisplayName is "Docs - Team", while
                // Description holds only "Docs".
                key.SetValue("DisplayName", string.Format("{0} - {1}", appName, workspaceLabel));
                key.SetValue("Description", appName);
                key.SetValue("Url48x48", appIconURL);
                key.SetValue("LearnMoreURL", learnmoreURL);
                key.SetValue("ManageURL", myURL);

                key.SetValue("LocalFolderRoot", driveLetter);

                // All six thumbnail sizes point at the one icon URL; the catalog entry repeats the
                // same six values.
                RegistryKey thumpnails = key.CreateSubKey("Thumbnails");
                thumpnails.SetValue("Url48x48", appIconURL);
                thumpnails.SetValue("Url40x40", appIconURL);
                thumpnails.SetValue("Url32x32", appIconURL);
                thumpnails.SetValue("Url24x24", appIconURL);
                thumpnails.SetValue("Url20x20", appIconURL);
                thumpnails.SetValue("Url16x16", appIconURL);


                // Because of the argument order, workspaceLabel becomes the catalog Name and
                // appName its Description. The catalog name is therefore the bare label, not the
                // combined DisplayName written above.
                EnableCloudStorageAsSaveOption(workspaceID, workspaceLabel, appName, appIconURL, learnmoreURL, myURL, driveLetter);

                // Explorer entries are written only when Environment.OSVersion reports major
                // version 10 or more; otherwise only the Office keys exist.
                if (System.Environment.OSVersion.Version.Major >= 10)
                {
                    // Windows 10
                    FileExplorerSetupVaultAsCloudStorage(workspaceID, workspaceLabel, driveLetter, assemblyLocation);
                }
            }
            catch (Exception e)
            {

                // Any exception from any step ends registration here, for example one thrown while
                // reading identity names. Keys written before that point stay in place, and the
                // exception text is logged as a second entry.
                log.Error("Error occured creating reg key and values for setting vault as cloud storage");
                log.Error(e.ToString());
            }

        }


        /// <summary>
        /// Deletes in the same grouping as registration: the Cloud Storage key, then the catalog
        /// and identity entries, then the Explorer keys. Every delete passes false for
        /// throwOnMissingSubKey, so a workspace that was never fully registered does not fail on
        /// missing keys.
        /// </summary>
        public void RemoveDriveAsCloudStorage(string workspaceID)
        {
            try
            {
                string path = string.Format(@"Software\Microsoft\Office\Common\Cloud Storage\{0}", workspaceID);
                Registry.CurrentUser.DeleteSubKeyTree(path, false);

                DisableCloudStorageAsSaveOption(workspaceID);

                RegistryKey r1;

                // Uses the same view choice as FileExplorerSetupVaultAsCloudStorage. The keys
                // deleted here are therefore the ones that method created, even when this process
                // runs as 32-bit on a 64-bit OS.
                if (Environment.Is64BitOperatingSystem)
                {
                    r1 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                }
                else
                {
                    r1 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                }

                string path1 = string.Format(@"Software\Classes\CLSID\{{{0}}}", workspaceID);
                // The {{{0}}} format puts the ID inside literal braces, matching the CLSID key
                // name written at registration.
                r1.DeleteSubKeyTree(path1, false);

                string path2 = string.Format(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{{{0}}}", workspaceID);
                // DeleteSubKey without the tree variant is enough here because registration writes
                // only a default value under this key and creates no subkeys.
                r1.DeleteSubKey(path2, false);
            }
            catch (Exception e)
            {

                log.Error("Error occured removing reg key of a vault as cloud storage");
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// General function for enable vault as office document save destination into the registry
        /// </summary>
        /// <param name="workspaceID"></param>
        private void EnableCloudStorageAsSaveOption(string workspaceID, string displayName, string description, string imageUrl, string learnmoreURL, string manageURL, string localfolderroot)
        {
            // Writes one catalog entry per version. The identity entries are written inside each
            // call, so with several versions they would be rewritten once per version.
            foreach (var version in supportedVersions)
            {
                AddVaultAsCloudStorageToOfficeAndMakeItVisible(version, workspaceID, displayName, description, imageUrl, learnmoreURL, localfolderroot);
            }

        }

        /// <summary>
        /// Mirrors AddVaultAsCloudStorageToOfficeAndMakeItVisible: it deletes the per-version
        /// catalog key, then, for each identity subkey, the connection key named after that
        /// identity's prefix.
        /// </summary>
        private void DisableCloudStorageAsSaveOption(string workspaceID)
        {
            foreach (var version in supportedVersions)
            {
                //HKEY_CURRENT_USER\Software\Microsoft\Office\<numeric version>\Common\ServicesManagerCache\ServicesCatalog\OFFOPTIN_DOCSTORAGE_LIMITED_<GUID>
                string path = string.Format(@"Software\Microsoft\Office\{0}\Common\ServicesManagerCache\ServicesCatalog\OFFOPTIN_DOCSTORAGE_LIMITED_{1}", version, workspaceID);
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }

            //HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\<user id>_<tenant id>\OFFOPTIN_DOCSTORAGE_LIMITED_<WorkspaceId>_<UserId>
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities");
            // When the Identities key is absent, OpenSubKey returns null and only the catalog keys
            // are removed.
            if (key != null)
            {
                foreach (string identity in key.GetSubKeyNames())
                {
                    // The prefix is the text before the first underscore: identity u1_t9 gives
                    // OFFOPTIN_DOCSTORAGE_LIMITED_<id>_u1. A name without an underscore makes
                    // IndexOf return -1 and Substring throw. That ends the loop, and
                    // RemoveDriveAsCloudStorage logs it and skips its Explorer deletions.
                    string path = string.Format(@"Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\{0}\OFFOPTIN_DOCSTORAGE_LIMITED_{1}_{2}", identity, workspaceID, identity.Substring(0, identity.IndexOf("_")));
                    Registry.CurrentUser.DeleteSubKeyTree(path, false);
                }

            }
        }

        /// <summary>
        /// Creates the catalog entry under the given Office version along with its Metadata and
        /// Thumbnails subkeys. It then adds a connection entry for every identity already present
        /// under Office 16.0. Each value reopens the key writable with OpenSubKey(path, true),
        /// relying on the CreateSubKey call just before it to make sure the key exists.
        /// </summary>
        private void AddVaultAsCloudStorageToOfficeAndMakeItVisible(string version, string workspaceID, string displayName, string description, string imageUrl, string learnmoreURL, string localfolderroot)
        {
            //HKEY_CURRENT_USER\Software\Microsoft\Office\<numeric version>\Common\ServicesManagerCache\ServicesCatalog\OFFOPTIN_DOCSTORAGE_LIMITED_<GUID>
            string path = string.Format(@"Software\Microsoft\Office\{0}\Common\ServicesManagerCache\ServicesCatalog\OFFOPTIN_DOCSTORAGE_LIMITED_{1}", version, workspaceID);
            Registry.CurrentUser.CreateSubKey(path);

            // The same Guid, KeyTip, LearnMoreUrl and Type appear in this XML string, in the
            // Metadata subkey and in each identity's ConnectionMetadata, so a change to one has to
            // be made in all of them.
            string metadata = string.Format("<Metadata><Guid>{0}</Guid><KeyTip>D</KeyTip><LearnMoreUrl>{1}</LearnMoreUrl><Type>Third-Party</Type></Metadata>", workspaceID, learnmoreURL);
            // These numbers are passed as strings but stored with RegistryValueKind.DWord.
            // Capabilities 2001 and SortOrder 64 match EnabledCapabilities and SortOrder in the
            // identity entries below.
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"Capabilities", "2001", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"ConnectMechanism", "6", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"IsManaged", "0", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"IsRemovable", "1", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"ServiceOwner", "3", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"SortOrder", "64", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"SupportsMultiple", "0", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"SupportsNonRoaming", "0", RegistryValueKind.DWord);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"CapabilitiesMetadata", metadata);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"Description", description);
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"Name", displayName);
            // ServiceId repeats the catalog key's own last segment, and every identity entry
            // stores the same string as its ServiceId.
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"ServiceId", string.Format("OFFOPTIN_DOCSTORAGE_LIMITED_{0}", workspaceID));
            // ServiceUrl carries the local drive letter passed in, not a web address.
            Registry.CurrentUser.OpenSubKey(path, true).SetValue(@"ServiceUrl", localfolderroot);


            string metadataPath = string.Format(@"{0}\Metadata", path);
            Registry.CurrentUser.CreateSubKey(metadataPath);
            Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"Guid", workspaceID);
            Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"KeyTip", "D");
            Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"LearnMoreUrl", learnmoreURL);
            Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"Type", "Third-Party");


            string thumbnailspath = string.Format(@"{0}\Thumbnails", path);
            Registry.CurrentUser.CreateSubKey(thumbnailspath);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url16x16", imageUrl);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url20x20", imageUrl);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url24x24", imageUrl);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url32x32", imageUrl);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url40x40", imageUrl);
            Registry.CurrentUser.OpenSubKey(thumbnailspath, true).SetValue(@"Url48x48", imageUrl);

            //Make it into toogle button for choosing save destination
            //HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\<user id>_<tenant id>\OFFOPTIN_DOCSTORAGE_LIMITED_<WorkspaceId>_<UserId>
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities");
            // Connection entries are added only for identities that already exist; with no
            // Identities key, or no subkeys under it, only the catalog entry is written.
            if (key != null)
            {
                foreach (string identity in key.GetSubKeyNames())
                {
                    // Identity names are split at the first underscore. For identity u1_t9, the
                    // key ends in _<id>_u1, and ConnectionId, ConnectionUserId and ServiceUserId
                    // all use u1. A name without an underscore throws here, which stops the loop
                    // and the rest of registration, including the Explorer step; the caller then
                    // logs the exception.
                    string identitypath = string.Format(@"Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\{0}\OFFOPTIN_DOCSTORAGE_LIMITED_{1}_{2}", identity, workspaceID, identity.Substring(0, identity.IndexOf("_")));
                    Registry.CurrentUser.CreateSubKey(identitypath);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ConnectionState", "1", RegistryValueKind.DWord);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("EnabledCapabilities", "2001", RegistryValueKind.DWord);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("SortOrder", "64", RegistryValueKind.DWord);
                    // AssociatedUser keeps the full identity name, while the user id values keep
                    // only its prefix.
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("AssociatedUser", identity);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ConnectionDisplayName", displayName);
                    //HKCU\Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\<Unique id>_<Tenant id>\<Service user id>\ConnectionId = OFFOPTIN_DOCSTORAGE_LIMITED_<workspace id>_<unique id>
                    string connectionID = string.Format("OFFOPTIN_DOCSTORAGE_LIMITED_{0}_{1}", workspaceID, identity.Substring(0, identity.IndexOf("_")));
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ConnectionId", connectionID);
                    string connectionmetadata = string.Format("<Metadata><Guid>{0}</Guid><KeyTip>D</KeyTip><LearnMoreUrl>{1}</LearnMoreUrl><Type>Third-Party</Type></Metadata>", workspaceID, learnmoreURL);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ConnectionMetadata", connectionmetadata);
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ConnectionUserId", identity.Substring(0, identity.IndexOf("_")));
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ServiceId", string.Format("OFFOPTIN_DOCSTORAGE_LIMITED_{0}", workspaceID));
                    Registry.CurrentUser.OpenSubKey(identitypath, true).SetValue("ServiceUserId", identity.Substring(0, identity.IndexOf("_")));

                    //HKEY_CURRENT_USER\ Software\ Microsoft\ Office\16.0\ Common\ ServicesManagerCache\ Identities\<Unique id>_<Tenant id>\ OFFOPTIN_DOCSTORAGE_LIMITED_<WorkspaceId>_<UserID>\ Metadata
                    metadataPath = string.Format(@"Software\Microsoft\Office\16.0\Common\ServicesManagerCache\Identities\{0}\OFFOPTIN_DOCSTORAGE_LIMITED_{1}_{2}\MetaData", identity, workspaceID, identity.Substring(0, identity.IndexOf("_")));
                    Registry.CurrentUser.CreateSubKey(metadataPath);
                    Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"Guid", workspaceID);
                    Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"KeyTip", "D");
                    Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"LearnMoreUrl", learnmoreURL);
                    Registry.CurrentUser.OpenSubKey(metadataPath, true).SetValue(@"Type", "Third-Party");
                }

            }

        }


        /// <summary>
        /// Windows 10 version to display vault in Explorer
        /// </summary>
        /// <param name="workspaceID"></param>
        /// <param name="displayName"></param>
        /// <param name="localfolderroot"></param>
        /// <param name="assemblyLocation"></param>
        private void FileExplorerSetupVaultAsCloudStorage(string workspaceID, string displayName, string localfolderroot, string assemblyLocation)
        {
            RegistryKey r;

            if (Environment.Is64BitOperatingSystem)
            {
                r = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            }
            else
            {
                r = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            }


            // GetDirectoryName drops the file name, so C:\App\app.exe gives
            // C:\App\programicon.ico; whether that file exists is not checked.
            string programicon = System.IO.Path.GetDirectoryName(assemblyLocation) + "\\programicon.ico";

            // [HKEY_CURRENT_USER\Software\Classes\CLSID\{GUID}]
            RegistryKey key = r.CreateSubKey(
                string.Format(@"Software\Classes\CLSID\{{{0}}}", workspaceID));
            key.SetValue("", displayName);
            key.SetValue("SortOrderIndex", 66, RegistryValueKind.DWord);
            key.SetValue("System.IsPinnedToNameSpaceTree", 1, RegistryValueKind.DWord);

            // [HKEY_CURRENT_USER\Software\Classes\CLSID\{GUID}\DefaultIcon]
            RegistryKey DefaultIcon = key.CreateSubKey("DefaultIcon");
            DefaultIcon.SetValue("", programicon, RegistryValueKind.ExpandString);
            DefaultIcon.Close();

            // [HKEY_CURRENT_USER\Software\Classes\CLSID\{GUID}\InproServer32]
            RegistryKey InproServer32 = key.CreateSubKey("InProcServer32");
            // The value is not passed through string.Format, so single percent signs mark the
            // variable that is expanded when the value is read.
            InproServer32.SetValue("", @"%systemroot%\system32\shell32.dll", RegistryValueKind.ExpandString);
            InproServer32.Close();

            // mysterious keys
            RegistryKey Instance = key.CreateSubKey("Instance");
            Instance.SetValue("CLSID", "{0E5AAE11-A475-4c5b-AB00-C66DE400274E}", RegistryValueKind.String);
            Instance.Close();

            // mysterious keys
            RegistryKey InitPropertyBag = key.CreateSubKey(@"Instance\InitPropertyBag");
            InitPropertyBag.SetValue("Attributes", 0x11, RegistryValueKind.DWord);
            // TargetFolderPath is the driveLetter given to RegisterDriveAsCloudStorage, stored as
            // an expandable string so any environment variable in it is expanded when read.
            InitPropertyBag.SetValue("TargetFolderPath", localfolderroot, RegistryValueKind.ExpandString);
            InitPropertyBag.Close();

            // add the virtual folder into the navigation bar
            RegistryKey ShellFolder = key.CreateSubKey("ShellFolder");
            ShellFolder.SetValue("FolderValueFlags", 0x28, RegistryValueKind.DWord);
            // unchecked is needed because the constant exceeds int.MaxValue while a DWord value is
            // passed as an int; the cast keeps the same 32 bits.
            ShellFolder.SetValue("Attributes", unchecked((int)0xf080004d), RegistryValueKind.DWord);
            ShellFolder.Close();

            // Each subkey is closed after its values are written, and the CLSID key is closed
            // last, after all of its children.
            key.Close();


            // add the virtual folder to the namespace

            RegistryKey NameSpace = r.CreateSubKey(
                string.Format(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{{{0}}}", workspaceID));

            // now this is pure mystery:
            // The necessity of this key depends on the registry state during driver installation
            // No idea if, where and why this key matters, but hey - if it don't hurt ...
            NameSpace.SetValue("", displayName, RegistryValueKind.String);
            NameSpace.Close();

            // delete the key that hides all virtual folders (that's most probably
            // a default value in the registry)
            RegistryKey DisableVirtualFolders = r.CreateSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel");
            // The value name is the braced ID, in the same form as the CLSID and NameSpace keys,
            // and its data is DWORD 1.
            DisableVirtualFolders.SetValue(string.Format("{{{0}}}", workspaceID), 1, RegistryValueKind.DWord);
            DisableVirtualFolders.Close();

        }

    }
}
