/*
 * Holds the text that the password prompt window binds to. The window creates one instance, uses
 * it as DataContext and rewrites Message whenever the account or the workspace label changes.
 */
namespace BelnoZo.Presentation.WPF
{
    public class RequestPasswordViewModel : ViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RequestPasswordViewModel()
        {
            // Both fields start empty rather than null, so bindings and readers see an empty
            // string before any setter runs.
            _strPassword = string.Empty;
            _strMessage = string.Empty;
        }

        #region Private Members

        /// <summary>
        /// Password to enter
        /// </summary>
        private string _strPassword;

        /// <summary>
        /// Explaining message
        /// </summary>
        private string _strMessage;

        #endregion

        #region Public Members

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get { return _strPassword; }
            set
            {
                _strPassword = value;
                onPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Explaining message
        /// </summary>
        public string Message
        {
            get { return _strMessage; }
            set
            {
                _strMessage = value;
                // Each setter stores the value before notifying, so a listener that reads the
                // property sees the new value.
                onPropertyChanged("Message");
            }
        }

        #endregion
    }
}
