/*
 * Holds the description and ID shown by the theft guard settings window. The window writes both
 * through SetDescription and SetTheftGuardID and, on OK, passes the current Description to its
 * okClicked subscribers.
 */
using System.ComponentModel;

namespace BelnoZo.Presentation.WPF
{
    public class TheftGuardSettingsViewModel : ViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TheftGuardSettingsViewModel()
        {
            // Starting both fields empty means GetDescription on the window returns an empty
            // string, not null, if nothing has been set.
            _strDescription = string.Empty;
            _strTheftGuardID = string.Empty;
        }

        #region Private Members

        /// <summary>
        /// Description
        /// </summary>
        private string _strDescription;

        /// <summary>
        /// TheftGuard ID
        /// </summary>
        private string _strTheftGuardID;

        #endregion

        #region Public Members

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return _strDescription; }
            set
            {
                _strDescription = value;
                // The name passed to onPropertyChanged must match the property name for bound
                // controls to refresh.
                onPropertyChanged("Description");
            }
        }

        /// <summary>
        /// TheftGuard ID
        /// </summary>
        public string TheftGuardID
        {
            get { return _strTheftGuardID; }
            set
            {
                _strTheftGuardID = value;
                onPropertyChanged("TheftGuardID");
            }
        }

        #endregion
    }
}
