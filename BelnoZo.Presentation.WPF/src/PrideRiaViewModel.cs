/*
 * Holds the form state of the PrideRia sharing window, which creates one instance as its
 * DataContext and reads and writes it through its Set and Get methods. Every setter except
 * MaxDaysAvailable stores the value and raises onPropertyChanged under its own name each time,
 * even when the value is unchanged. MaxDaysAvailable is the one coupled property: changing it
 * rebuilds DayValues through fillDayValues and can lower DaysAvailable. So the order of the two
 * calls matters: a DaysAvailable set earlier is clamped, while one set later is not.
 */
using System;
using System.Collections.ObjectModel;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Collections.Generic;

namespace BelnoZo.Presentation.WPF
{
    public class PrideRiaViewModel : ViewModel
    {
        bool _blnNotifyMe;

        bool _blnExpireChecked;
        bool _blnPasswordProtectChecked;
        bool _blnMaxDownloadsChecked;
        /// <summary>
        /// Not assigned in the constructor, so it starts false.
        /// </summary>
        bool _blnForcePrideRiaExpiry;

        int _intDaysAvailable;
        int _intNumberOfDownloads;
        int _intMaxDaysAvailable;

        String _strTo;
        String _strMessage;
        String _strFileName;
        String _strPassword;

        /// <summary>
        /// Choices offered for DaysAvailable. fillDayValues rebuilds this same instance in place,
        /// so anything bound to it sees Clear and Add notifications rather than a new collection.
        /// </summary>
        ObservableCollection<int> _lstDayValues;

        bool _blnAllowDownloadChecked;
        /// <summary>
        /// Neither allow-download flag is assigned in the constructor, so both start false.
        /// </summary>
        bool _blnAllowDownloadEnabled;

        /// <summary>
        /// Maps fixed access-type keys to localized display texts; AccessType holds one of the
        /// keys, not a text.
        /// </summary>
        private Dictionary<string, string> _lstAccessTypes;
        private string _strAccessType;

        public PrideRiaViewModel()
        {
            _blnNotifyMe = false;
            _blnExpireChecked = false;
            _blnPasswordProtectChecked = false;
            _blnMaxDownloadsChecked = false;

            _intDaysAvailable = 7;
            _intNumberOfDownloads = 7;
            // Must be assigned before fillDayValues below, which reads it. With 60, the list gets
            // 1 to 10 and then 15, 20, up to 60, which is twenty entries.
            _intMaxDaysAvailable = 60;

            _strTo = "";
            _strMessage = "";
            _strFileName = "";
            _strPassword = "";

            // Created before fillDayValues runs, since that method clears and fills this instance.
            _lstDayValues = new ObservableCollection<int>();

            _lstAccessTypes = new Dictionary<string, string>();
            _lstAccessTypes.Add("ReadOnly", LocalizedStrings.Prideria_AccessReadOnly);
            _lstAccessTypes.Add("ReadWrite", LocalizedStrings.Prideria_AccessReadWrite);
            _lstAccessTypes.Add("PreviewOnly", LocalizedStrings.Prideria_AccessViewOnly);

            // The default is a key of _lstAccessTypes.
            _strAccessType = "ReadOnly";

            fillDayValues();
        }

        public Boolean NotifyMe
        {
            get
            {
                return _blnNotifyMe;
            }
            set
            {
                _blnNotifyMe = value;
                onPropertyChanged("NotifyMe");
            }
        }

        public Boolean ForcePrideRiaExpiry
        {
            get
            {
                return _blnForcePrideRiaExpiry;
            }
            set
            {
                _blnForcePrideRiaExpiry = value;
                onPropertyChanged("ForcePrideRiaExpiry");
            }
        }
  
        public Boolean ExpireChecked
        {
            get
            {
                return _blnExpireChecked;
            }
            set
            {
                _blnExpireChecked = value;
                onPropertyChanged("ExpireChecked");
            }
        }

        public Boolean AllowDownloadChecked
        {
            get
            {
                return _blnAllowDownloadChecked;
            }
            set
            {
                _blnAllowDownloadChecked = value;
                onPropertyChanged("AllowDownloadChecked");
            }
        }

        public Boolean AllowDownloadEnabled
        {
            get
            {
                return _blnAllowDownloadEnabled;
            }
            set
            {
                _blnAllowDownloadEnabled = value;
                onPropertyChanged("AllowDownloadEnabled");
            }
        }

        public Boolean PasswordProtectChecked
        {
            get
            {
                return _blnPasswordProtectChecked;
            }
            set
            {
                _blnPasswordProtectChecked = value;
                onPropertyChanged("PasswordProtectChecked");
            }
        }

        public Boolean MaxDownloadsChecked
        {
            get
            {
                return _blnMaxDownloadsChecked;
            }
            set
            {
                _blnMaxDownloadsChecked = value;
                onPropertyChanged("MaxDownloadsChecked");
            }
        }
        
        public int DaysAvailable
        {
            get
            {
                return _intDaysAvailable;
            }
            // Accepts any value; it is not checked against MaxDaysAvailable or DayValues here.
            // Only the MaxDaysAvailable setter lowers it.
            set
            {
                _intDaysAvailable = value;
                onPropertyChanged("DaysAvailable");
            }
        }

        public int NumberOfDownloads
        {
            get
            {
                return _intNumberOfDownloads;
            }
            set
            {
                _intNumberOfDownloads = value;
                onPropertyChanged("NumberOfDownloads");
            }
        }

        public ObservableCollection<int> DayValues
        {
            get
            {
                return _lstDayValues;
            }
        }

        public Dictionary<string, string> AccessTypes
        {
            get
            {
                return _lstAccessTypes;
            }
        }

        public int MaxDaysAvailable
        {
            get
            {                
                return _intMaxDaysAvailable;
            }
            set
            {
                // Skips the rebuild when the value is unchanged. No notification is raised under
                // the name MaxDaysAvailable itself.
                if (_intMaxDaysAvailable != value)
                {
                    _intMaxDaysAvailable = value;
                    fillDayValues();
                    // Clamps the selection to the new maximum. For example, with DaysAvailable 7,
                    // setting 5 makes it 5, and setting 7 also enters here and re-raises
                    // DaysAvailable with the same value. Raising the maximum never changes
                    // DaysAvailable.
                    if (  _intMaxDaysAvailable <= _intDaysAvailable)
                    {
                        DaysAvailable = _intMaxDaysAvailable;
                    }
                }
            }
        }

        public string To
        {
            get
            {
                return _strTo;
            }
            set
            {
                _strTo = value;
                onPropertyChanged("To");
            }
        }

        public string Message
        {
            get
            {
                return _strMessage;
            }
            set
            {
                _strMessage = value;
                onPropertyChanged("Message");
            }
        }
        
        public string FileName
        {
            get
            {
                return _strFileName;
            }
            set
            {
                _strFileName = value;
                onPropertyChanged("FileName");
            }
        }

        public string Password
        {
            get
            {
                return _strPassword;
            }
            set
            {
                _strPassword = value;
                onPropertyChanged("Password");
            }
        }

        public string AccessType
        {
            get
            {
                return _strAccessType;
            }
            set
            {
                // Stores any string, with no check that it is a key of AccessTypes.
                _strAccessType = value;
                onPropertyChanged("AccessType");
            }
        }

        /// <summary>
        /// Fills the collection to use for creating the selection list of number of days the prideria should be available.
        /// </summary>
        private void fillDayValues()
        {
            // A maximum of zero or less leaves the previous list untouched.
            if (_intMaxDaysAvailable > 0)
            {
                _lstDayValues.Clear();

                // Up to 15, every day is offered; for example, 12 gives 1 to 12.
                if (_intMaxDaysAvailable <= 15)
                {
                    for ( int i=1; i<(_intMaxDaysAvailable+1); i++ )
                    {
                        _lstDayValues.Add(i);
                    }
                }
                else 
                {
                    // Above 15, the first ten days are listed one by one, then steps of five
                    // starting at 15.
                    for ( int i=1; i<11; i++ )
                    {
                        _lstDayValues.Add(i);
                    }

                    for ( int i=15; i<(_intMaxDaysAvailable+1); i+=5 )
                    {
                        _lstDayValues.Add(i);
                    }

                    // Appends the maximum when the five-step run misses it: 37 gives 1 to 10, then
                    // 15, 20, 25, 30, 35, 37, and 16 gives 1 to 10, 15, 16. With 60 the run
                    // already ends on 60, so nothing is appended.
                    if ( !_lstDayValues.Contains(_intMaxDaysAvailable))
                    {
                        _lstDayValues.Add(_intMaxDaysAvailable);
                    }
                }
            }
        }
    }
}
