/*
 * Holds the state that a workspace-creation form binds to: a file server label, an account chosen
 * from a list, a drive letter, a cache mode and a validation status. Each setter raises
 * onPropertyChanged only when the value really changes. Drive-letter state lives in a
 * DriveLetterSelectorViewModel created in the constructor, and the drive-letter properties and
 * methods here pass their work on to it. DriveType and UseNonCache are two views of one choice and
 * keep each other in step. Callers fill the account list and the free drive letters through the
 * Set methods rather than through property setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// View-Model für das Anlegen eines neuen Workspace
    /// </summary>
    public class CreateWorkspaceViewModel : ViewModel
    {
        #region Member
        private string _strFileserverLabel;
        private string _strSelectedAccount;
        private GUIValidationStatus _enmValidationStatus;
        private DriveLetterSelectorViewModel _vwmSelector;
        private ObservableCollection<String> _lstAccounts;
        private bool _bDriveTypeOptionEnabled;
        /// <summary>
        /// Maps each drive type to its localized display text; the constructor fills it with the
        /// Cache and NoCache entries only.
        /// </summary>
        Dictionary<GUIDriveType, String> _dicDriveTypes;
        private bool _bUseNonCache;
        private bool _bDriveTypeFixed;
        private GUIDriveType _driveType;
        #endregion Member

        #region Contructors
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public CreateWorkspaceViewModel()
        {
            _strFileserverLabel = String.Empty;
            _strSelectedAccount = String.Empty;
            // A new form starts as not valid until something sets ValidationStatus.
            _enmValidationStatus = GUIValidationStatus.NotValid;
            _vwmSelector = new DriveLetterSelectorViewModel(true, false, null);
            _lstAccounts = new ObservableCollection<string>();
            _dicDriveTypes = new Dictionary<GUIDriveType, string>();
            _dicDriveTypes.Add(GUIDriveType.Cache, LocalizedStrings.DriveType_Chache);
            _dicDriveTypes.Add(GUIDriveType.NoCache, LocalizedStrings.DriveType_NoCache);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Wert gibt an, ob das Eingabefeld für das Label befüllt ist oder nicht
        /// </summary>
        public bool FileServerLabelIsEmpty
        {
            // Computed from the label field on every read, so a null label also counts as empty.
            get
            {
                return String.IsNullOrEmpty(_strFileserverLabel);
            }
        }

        public string FileserverLabel
        {
            get
            {
                return _strFileserverLabel;
            }
            set
            {
                if (value != _strFileserverLabel)
                {
                    _strFileserverLabel = value;
                    onPropertyChanged("FileserverLabel");
                }
            }
        }


        public GUIValidationStatus ValidationStatus
        {
            get
            {
                return _enmValidationStatus;
            }
            set
            {
                if (value != _enmValidationStatus)
                {
                    _enmValidationStatus = value;
                    onPropertyChanged("ValidationStatus");
                }
            }
        }

        public ObservableCollection<String> Accounts
        {
            get
            {
                return _lstAccounts;
            }
        }

        public string SelectedAccount
        {
            get
            {
                return _strSelectedAccount;
            }
            set
            {
                if (value != _strSelectedAccount)
                {
                    _strSelectedAccount = value;
                    onPropertyChanged("SelectedAccount");
                }
            }
        }

        public DriveLetterSelectorViewModel DriveLetterSelector
        {
            get
            {
                return _vwmSelector;
            }
        }

        /// <summary>
        /// Stores nothing itself; reads and writes go straight to the selector, and no change
        /// notification is raised here.
        /// </summary>
        public string SelectedDriveLetter
        {
            get
            {
                return _vwmSelector.SelectedDriveLetter;
            }
            set
            {
                if (value != _vwmSelector.SelectedDriveLetter)
                {
                    _vwmSelector.SelectedDriveLetter = value;
                }
            }
        }

        public bool DriveTypeOptionEnabled
        {
            get
            {
                return _bDriveTypeOptionEnabled;
            }
            set
            {
                if (value != _bDriveTypeOptionEnabled)
                {
                    _bDriveTypeOptionEnabled = value;
                    onPropertyChanged("DriveTypeOptionEnabled");
                }
            }
        }

        public Dictionary<GUIDriveType, String> DriveTypes
        {
            get
            {
                return _dicDriveTypes;
            }
        }

        public GUIDriveType DriveType
        {
            get { return _driveType; }
            set
            {
                // The equality check also ends the mutual updates between DriveType and
                // UseNonCache.
                if (value != _driveType)
                {
                    _driveType = value;
                    onPropertyChanged("DriveType");
                    // Example: with Cache set and UseNonCache false, setting NoCache stores it,
                    // notifies, and sets UseNonCache to true. That setter then sets DriveType to
                    // NoCache again, which is already stored, so the chain stops after one round.
                    switch (_driveType)
                    {
                        case GUIDriveType.Cache:
                            UseNonCache = false;
                            break;
                        case GUIDriveType.NoCache:
                            UseNonCache = true;
                            break;
                        // Any other drive type leaves UseNonCache as it is.
                        default:
                            break;
                    }
                }
            }
        }

        public bool UseNonCache
        {
            get
            {
                return _bUseNonCache;
            }
            set
            {
                if (_bUseNonCache != value)
                {
                    _bUseNonCache = value;
                    onPropertyChanged("UseNonCache");
                    // Maps true to NoCache and false to Cache, so the two properties cannot
                    // disagree after either is set.
                    DriveType = _bUseNonCache ? GUIDriveType.NoCache : GUIDriveType.Cache;
                }
            }
        }
        public bool DriveTypeFixed
        {
            get
            {
                return _bDriveTypeFixed;
            }
            set
            {
                if (_bDriveTypeFixed != value)
                {
                    _bDriveTypeFixed = value;
                    onPropertyChanged("DriveTypeFixed");
                }
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// A null list fails at its Count; an empty list gives the selector an empty collection.
        /// </summary>
        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            ObservableCollection<String> letters = new ObservableCollection<string>();

            for (int i = 0; i < pDriveLetters.Count; ++i)
            {
                letters.Add(pDriveLetters[i]);
            }

            // Replaces the selector's whole collection with a fresh copy, so later changes to the
            // caller's list do not reach the selector.
            _vwmSelector.UnusedDriveLetters = letters;
        }

        public void SetFixedDrive(bool pIsFixed, string pDriveLetter)
        {
            // The letter is applied only when fixing; when unfixing, pDriveLetter is ignored and
            // the current selection stays.
            if (pIsFixed)
            {
                _vwmSelector.SelectedDriveLetter = pDriveLetter;
            }
            // Written after the letter, so the selector already holds the new letter when it is
            // marked fixed.
            _vwmSelector.IsFixed = pIsFixed;
        }

        public void FreeDriveLetters()
        {
            _vwmSelector.FreeDriveLetter();
        }

        public void SetAccounts(List<String> pValue)
        {
            // The same collection instance is cleared and refilled, so anything bound to Accounts
            // keeps a valid reference. Entries, duplicates included, are copied in the given
            // order.
            _lstAccounts.Clear();
            foreach (String strAccount in pValue)
            {
                _lstAccounts.Add(strAccount);
            }
            onPropertyChanged("Accounts");
            // Example: for ["a", "b"], SelectedAccount becomes "a". For an empty list, the
            // previous SelectedAccount is kept even though it is no longer in the list.
            if (_lstAccounts.Count > 0)
            {
                SelectedAccount = _lstAccounts[0];
            }
        }
        #endregion Methods
    }
}
