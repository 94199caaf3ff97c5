/*
 * Holds the state for the folder link dialog and reports each change through onPropertyChanged so
 * that bound WPF controls refresh. Most properties are a field plus a setter that stores the value
 * and raises the notification with the property's name, even when the value is unchanged.
 * MaxDaysAvailable is the one with logic: changing it rebuilds DayValues through fillDayValues and
 * lowers DaysAvailable to the new maximum when needed. The constructor sets the defaults and fills
 * DayValues for the starting maximum of 60.
 */
using System;
using System.Collections.ObjectModel;

namespace BelnoZo.Presentation.WPF
{
    public class FolderLinkViewModel : ViewModel
    {
        private bool _blnNotifyMe;
        private bool _blnExpireChecked;
        private bool _blnPasswordProtectChecked;
        private bool _blnMaxDownloadsChecked;
        private bool _blnAllowChangesChecked;
        /// <summary>
        /// Not assigned in the constructor, so it starts false by the language default.
        /// </summary>
        private bool _blnForceFolderLinkExpiry;
        private bool _blnHasWriteAccess;
        private int _intDaysAvailable;
        private int _intNumberOfDownloads;
        private String _strTo;
        private String _strMessage;
        private String _strFileName;
        private String _strPassword;
        /// <summary>
        /// Readonly, so DayValues always hands out the same instance; fillDayValues clears and
        /// refills it in place, and the collection's own change notifications update bound lists
        /// without any property change.
        /// </summary>
        private readonly ObservableCollection<int> _lstDayValues;
        private int _intMaxDaysAvailable;

        public FolderLinkViewModel()
        {

            _blnNotifyMe = false;
            _blnExpireChecked = false;
            _blnPasswordProtectChecked = false;
            _blnMaxDownloadsChecked = false;
            _blnAllowChangesChecked = false;
            _blnHasWriteAccess = false;

            // Defaults are 7 days and 7 downloads with a 60-day maximum; 7 is among the entries
            // fillDayValues builds for 60.
            _intDaysAvailable = 7;
            _intNumberOfDownloads = 7;
            _intMaxDaysAvailable = 60;



            _strTo = "";
            _strMessage = "";
            _strFileName = "";
            _strPassword = "";

            _lstDayValues = new ObservableCollection<int>();

            // Runs after the maximum is set to 60 and the collection exists, giving 1 to 10 and
            // then 15, 20 and so on up to 60, which is 20 entries in all.
            fillDayValues();
        }


        public bool NotifyMe
        {
            get { return _blnNotifyMe; }
            set
            {
                _blnNotifyMe = value;
                // Property names are passed as literal strings, so renaming a property means
                // changing its string too, or bindings stop updating.
                onPropertyChanged("NotifyMe");
            }
        }

        public bool ExpireChecked
        {
            get { return _blnExpireChecked; }
            set
            {
                _blnExpireChecked = value;
                onPropertyChanged("ExpireChecked");
            }
        }

        public bool ForceFolderLinkExpiry
        {
            get { return _blnForceFolderLinkExpiry; }
            set
            {
                _blnForceFolderLinkExpiry = value;
                onPropertyChanged("ForceFolderLinkExpiry");
            }
        }

        public bool PasswordProtectChecked
        {
            get { return _blnPasswordProtectChecked; }
            set
            {
                _blnPasswordProtectChecked = value;
                onPropertyChanged("PasswordProtectChecked");
            }
        }

        public bool MaxDownloadsChecked
        {
            get { return _blnMaxDownloadsChecked; }
            set
            {
                _blnMaxDownloadsChecked = value;
                onPropertyChanged("MaxDownloadsChecked");
            }
        }

        public int DaysAvailable
        {
            get { return _intDaysAvailable; }
            set
            {
                _intDaysAvailable = value;
                onPropertyChanged("DaysAvailable");
            }
        }

        public int NumberOfDownloads
        {
            get { return _intNumberOfDownloads; }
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

        public String To
        {
            get { return _strTo; }
            set
            {
                _strTo = value;
                onPropertyChanged("To");
            }
        }

        public String Message
        {
            get { return _strMessage; }
            set
            {
                _strMessage = value;
                onPropertyChanged("Message");
            }
        }

        public String FileName
        {
            get { return _strFileName; }
            set
            {
                _strFileName = value;
                onPropertyChanged("FileName");
            }
        }

        public String Password
        {
            get { return _strPassword; }
            set
            {
                _strPassword = value;
                onPropertyChanged("Password");
            }
        }

        public bool HasWriteAccess
        {
            get { return _blnHasWriteAccess; }
            set
            {
                _blnHasWriteAccess = value;
                onPropertyChanged("HasWriteAccess");
            }
        }

        public bool AllowChangesChecked
        {
            get { return _blnAllowChangesChecked; }
            set
            {
                _blnAllowChangesChecked = value;
                onPropertyChanged("AllowChangesChecked");
            }
        }

        public int MaxDaysAvailable
        {
            get { return _intMaxDaysAvailable; }
            set
            {
                // Only a real change does any work, so assigning the same maximum again neither
                // rebuilds DayValues nor touches DaysAvailable.
                if (_intMaxDaysAvailable != value)
                {
                    _intMaxDaysAvailable = value;

                    fillDayValues();

                    // Lowers the selection to fit: with DaysAvailable at 30 and a new maximum of
                    // 14, DaysAvailable becomes 14; in the equal case it reassigns the same value,
                    // which only raises DaysAvailable's notification again.
                    if (_intMaxDaysAvailable <= _intDaysAvailable)
                    {
                        this.DaysAvailable = _intMaxDaysAvailable;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the day choices from _intMaxDaysAvailable; a maximum of zero or less leaves the
        /// current entries untouched, because the Clear sits inside the check.
        /// </summary>
        private void fillDayValues()
        {

            if (_intMaxDaysAvailable > 0)
            {
                _lstDayValues.Clear();

                //less than 16 - add them all
                if (_intMaxDaysAvailable <= 15)
                {
                    // Up to a maximum of 15, every day is offered; a maximum of 12 gives 1 to 12.
                    for (int i = 1; i < _intMaxDaysAvailable + 1; i++)
                    {
                        _lstDayValues.Add(i);
                    }
                }
                else
                {
                    //add up to 10

                    for (int i = 1; i < 11; i++)
                    {
                        // Above 15, only 1 to 10 are listed one by one, so 11 to 14 are never
                        // offered.
                        _lstDayValues.Add(i);
                    }

                    //add all multiples of 5 from 15 on

                    for (int i = 15; i < _intMaxDaysAvailable + 1; i += 5)
                    {
                        // Adds steps of 5 from 15 up to the maximum, reaching it only when it is a
                        // multiple of 5; a maximum of 17 adds just 15 here.
                        _lstDayValues.Add(i);
                    }

                    //add max value
                    if (!_lstDayValues.Contains(_intMaxDaysAvailable))
                    {
                        // Appends the maximum when the steps missed it, so 17 ends the list with
                        // 15, 17, while 60 is not added twice.
                        _lstDayValues.Add(_intMaxDaysAvailable);
                    }
                }
            }
        }


    }
}
