/*
 * Holds the name shown by the notification window. It starts as an empty string, and each set
 * raises a change notification through the base ViewModel.
 */
using System;

namespace BelnoZo.Presentation.WPF
{
    public class SetNotificationViewModel : ViewModel
    {
        private string _strFileOrFolderName;

        public SetNotificationViewModel() : base()
        {
            _strFileOrFolderName = String.Empty;
        }

        #region Properties

        public string FileOrFolderName
        {
            get
            {
                return _strFileOrFolderName;
            }
            set
            {
                _strFileOrFolderName = value;
                // The string matches the property name, so listeners watching FileOrFolderName get
                // the new value.
                onPropertyChanged("FileOrFolderName");
            }
        }

        #endregion
    }
}
