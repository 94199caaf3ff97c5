using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Drive letter choice of one workspace (written for the build from its callers: the tree has none). The
    /// chosen letters of all selectors are held in one static set, so two selectors of open dialogs never offer
    /// the same letter; a selector keeps its letter until FreeDriveLetter.
    /// </summary>
    public class DriveLetterSelectorViewModel : ViewModel
    {
        private static readonly HashSet<string> s_setReserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private ObservableCollection<string> _ocUnusedDriveLetters = new ObservableCollection<string>();
        private string _strSelectedDriveLetter;
        private bool _blnIsEnabled;
        private bool _blnIsFixed;

        public DriveLetterSelectorViewModel(bool pEnabled, bool pFixed, string pPreferredDriveLetter)
        {
            _blnIsEnabled = pEnabled;
            _blnIsFixed = pFixed;
            SelectedDriveLetter = pPreferredDriveLetter;
        }

        /// <summary>
        /// Set with the letters free on the machine; offers those no other selector holds, plus this selector's
        /// own letter. Without a letter yet, the first one offered is taken.
        /// </summary>
        public ObservableCollection<string> UnusedDriveLetters
        {
            get { return _ocUnusedDriveLetters; }
            set
            {
                var ocOffered = new ObservableCollection<string>();
                lock (s_setReserved)
                {
                    foreach (string strLetter in value)
                    {
                        if (!s_setReserved.Contains(strLetter) || string.Equals(strLetter, _strSelectedDriveLetter, StringComparison.OrdinalIgnoreCase))
                            ocOffered.Add(strLetter);
                    }
                }
                if (_strSelectedDriveLetter != null && !ocOffered.Contains(_strSelectedDriveLetter, StringComparer.OrdinalIgnoreCase))
                    ocOffered.Insert(0, _strSelectedDriveLetter);
                _ocUnusedDriveLetters = ocOffered;
                onPropertyChanged("UnusedDriveLetters");
                if (_strSelectedDriveLetter == null && ocOffered.Count > 0)
                    SelectedDriveLetter = ocOffered[0];
            }
        }

        /// <summary>
        /// Setting a letter reserves it and gives the previous one back.
        /// </summary>
        public string SelectedDriveLetter
        {
            get { return _strSelectedDriveLetter; }
            set
            {
                lock (s_setReserved)
                {
                    if (_strSelectedDriveLetter != null)
                        s_setReserved.Remove(_strSelectedDriveLetter);
                    if (!string.IsNullOrEmpty(value))
                        s_setReserved.Add(value);
                }
                _strSelectedDriveLetter = string.IsNullOrEmpty(value) ? null : value;
                onPropertyChanged("SelectedDriveLetter");
            }
        }

        public bool IsEnabled
        {
            get { return _blnIsEnabled && !_blnIsFixed; }
            set { _blnIsEnabled = value; onPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// A fixed letter (the workspace's drive has one already) can't be changed.
        /// </summary>
        public bool IsFixed
        {
            get { return _blnIsFixed; }
            set { _blnIsFixed = value; onPropertyChanged("IsFixed"); onPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Gives the letter back to the other selectors; this selector keeps showing it.
        /// </summary>
        public void FreeDriveLetter()
        {
            lock (s_setReserved)
            {
                if (_strSelectedDriveLetter != null)
                    s_setReserved.Remove(_strSelectedDriveLetter);
            }
        }
    }
}
