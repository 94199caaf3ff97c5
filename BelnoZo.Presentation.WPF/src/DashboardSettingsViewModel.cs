/*
 * Holds dashboard settings for binding: the language choice with its list of localized names,
 * several on/off options each paired with a Fixed flag, and upload and download bandwidth limits.
 * Every property setter stores the value and then calls onPropertyChanged with the property name.
 * The setters do not compare against the old value, so assigning an unchanged value still reports
 * a change. The language list is built once in the constructor from every value of the GUILanguage
 * enum, and getSelectedLanguage reduces the selected pair to its enum key.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    public class DashboardSettingsViewModel: ViewModel
    {
        #region Private members

        /// <summary>
        /// The chosen language as an enum key plus a display string. Because this is a struct, it
        /// starts as the default key with a null string until SelectedLanguage is set.
        /// </summary>
        private KeyValuePair<GUILanguage, string> _objLanguage;
        /// <summary>
        /// Filled only by fillLanguageDictionary and exposed read-only through Languages, keyed by
        /// enum value with the localized name as the value.
        /// </summary>
        private Dictionary<GUILanguage, string> _dicLanguages;
        private bool _blnFixedLanguageSetting;
        private bool _blnAutoSolveConflict;
        private bool _blnAllowImportAsWebDrive;
        private bool _blnFixedAutoSolveConflict;
        private bool _blnFixedAllowImportAsWebDrive;
        #endregion

        public DashboardSettingsViewModel()
        {
            fillLanguageDictionary();
        }


        #region ViewModel properties
        /// <summary>
        /// Each Fixed flag is stored separately from its matching setting; nothing in this class
        /// ties the two together or blocks the setting when the flag is true.
        /// </summary>
        public bool FixedAutoSolveConflict
        {
            get { return _blnFixedAutoSolveConflict; }
            set
            {
                _blnFixedAutoSolveConflict = value;
                // The name string must match the property name exactly, and it is repeated by hand
                // in every setter, so a rename has to update both.
                onPropertyChanged("FixedAutoSolveConflict");
            }
        }

        public bool AutoSolveConflict
        {
            get { return _blnAutoSolveConflict; }
            set
            {
                _blnAutoSolveConflict = value;
                onPropertyChanged("AutoSolveConflict");
            }
        }

        public bool FixedAllowImportAsWebDrive
        {
            get { return _blnFixedAllowImportAsWebDrive; }
            set
            {
                _blnFixedAllowImportAsWebDrive = value;
                onPropertyChanged("FixedAllowImportAsWebDrive");
            }
        }

        public bool AllowImportAsWebDrive
        {
            get { return _blnAllowImportAsWebDrive; }
            set
            {
                _blnAllowImportAsWebDrive = value;
                onPropertyChanged("AllowImportAsWebDrive");
            }
        }

        private bool _blnFixedAllowFolderSync;

        public bool FixedAllowFolderSync
        {
            get
            {
                return _blnFixedAllowFolderSync;
            }
            set
            {
                _blnFixedAllowFolderSync = value;
                onPropertyChanged("FixedAllowFolderSync");
            }
        }

        private bool _blnFixedMountForAllUsers;

        public bool FixedMountForAllUsers
        {
            get
            {
                return _blnFixedMountForAllUsers;
            }
            set
            {
                _blnFixedMountForAllUsers = value;
                onPropertyChanged("FixedMountForAllUsers");
            }
        }

        /// <summary>
        /// There is no setter; the getter returns the dictionary instance built in the constructor,
        /// not a copy.
        /// </summary>
        public Dictionary<GUILanguage, string> Languages
        {
            get
            {
                return _dicLanguages;
            }
        }

        public KeyValuePair<GUILanguage, string> SelectedLanguage
        {
            get { return _objLanguage; }
            set
            {
                _objLanguage = value;
                onPropertyChanged("SelectedLanguage");
            }
        }

        public bool FixedLanguageSetting
        {
            get { return _blnFixedLanguageSetting; }
            set
            {
                _blnFixedLanguageSetting = value;
                onPropertyChanged("FixedLanguageSetting");
            }
        }

        private bool _EnableBandwidthControl;
        public bool EnableBandwidthControl
        {
            get
            {
                return _EnableBandwidthControl;
            }
            set
            {
                _EnableBandwidthControl = value;
                onPropertyChanged("EnableBandwidthControl");
            }
        }

        private bool _EnableBandwidthUpload;
        public bool EnableBandwidthUpload
        {
            get
            {
                return _EnableBandwidthUpload;
            }
            set
            {
                _EnableBandwidthUpload = value;
                onPropertyChanged("EnableBandwidthUpload");
            }
        }

        private bool _EnableBandwidthDownload;
        public bool EnableBandwidthDownload
        {
            get
            {
                return _EnableBandwidthDownload;
            }
            set
            {
                _EnableBandwidthDownload = value;
                onPropertyChanged("EnableBandwidthDownload");
            }
        }

        private long _BandwidthUploadSpeedInBytesPerSecond;
        /// <summary>
        /// Accepts any long without a range check, so zero or a negative rate is stored as given;
        /// for example, 1 MiB per second would be 1048576.
        /// </summary>
        public long BandwidthUploadSpeedInBytesPerSecond
        {
            get
            {
                return _BandwidthUploadSpeedInBytesPerSecond;
            }
            set
            {
                _BandwidthUploadSpeedInBytesPerSecond = value;
                onPropertyChanged("BandwidthUploadSpeedInBytesPerSecond");
            }
        }

        private long _BandwidthDownloadSpeedInBytesPerSecond;
        public long BandwidthDownloadSpeedInBytesPerSecond
        {
            get
            {
                return _BandwidthDownloadSpeedInBytesPerSecond;
            }
            set
            {
                _BandwidthDownloadSpeedInBytesPerSecond = value;
                onPropertyChanged("BandwidthDownloadSpeedInBytesPerSecond");
            }
        }


        private bool _AllowFolderSync;
        public bool AllowFolderSync
        {
            get
            {
                return _AllowFolderSync;
            }
            set
            {
                _AllowFolderSync = value;
                onPropertyChanged("AllowFolderSync");
            }
        }

        private bool _MountForAllUsers;
        public bool MountForAllUsers
        {
            get
            {
                return _MountForAllUsers;
            }
            set
            {
                _MountForAllUsers = value;
                onPropertyChanged("MountForAllUsers");
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns only the key of SelectedLanguage; if it was never set, this is
        /// default(GUILanguage), the enum member with value 0 if one exists.
        /// </summary>
        public GUILanguage getSelectedLanguage()
        {
            return SelectedLanguage.Key;
        }
        #endregion

        #region Private methods
        private void fillLanguageDictionary()
        {
            _dicLanguages = new Dictionary<GUILanguage, string>();

            // Enum.GetValues lists members in order of their underlying values; two members
            // sharing one value would appear twice and make Add throw on the duplicate key.
            foreach (GUILanguage enmLang in Enum.GetValues(typeof(GUILanguage)))
            {
                // The enum member's name is the lookup key into LocalizedStrings, so renaming a
                // GUILanguage member changes which string is looked up.
                string strLanguage = LocalizedStrings.getString(enmLang.ToString());
                _dicLanguages.Add(enmLang, strLanguage);
            }

            onPropertyChanged("Languages");
        }
        #endregion
    }
}
