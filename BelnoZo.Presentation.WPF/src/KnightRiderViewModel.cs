using System;
using System.Windows;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using ErrorHandling;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State of the KnightRider message bar (written for the build: the tree has none): the text, the kind of
    /// message, and whether the bar and its busy sign show.
    /// </summary>
    public class KnightRiderViewModel : ViewModel
    {
        private string _strMessage = string.Empty;
        private GUIKnightRiderType _enmStatus = GUIKnightRiderType.None;

        public string Message
        {
            get { return _strMessage; }
            private set { _strMessage = value; onPropertyChanged("Message"); }
        }

        public GUIKnightRiderType Status
        {
            get { return _enmStatus; }
            private set
            {
                _enmStatus = value;
                onPropertyChanged("Status");
                onPropertyChanged("Visibility");
                onPropertyChanged("BusyVisibility");
            }
        }

        public Visibility Visibility => _enmStatus == GUIKnightRiderType.None ? Visibility.Collapsed : Visibility.Visible;

        public Visibility BusyVisibility => _enmStatus == GUIKnightRiderType.Busy ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The key (a LogCode or GUIMessageCode name) is shown localized, or as it is when it has no text.
        /// </summary>
        public void SetMessage(string pKey, GUIKnightRiderType pType)
        {
            string strLocalized = LocalizedStrings.getString(pKey);
            Message = string.IsNullOrEmpty(strLocalized) ? pKey : strLocalized;
            Status = pType;
        }

        /// <summary>
        /// A given text wins over the key's localized text.
        /// </summary>
        public void SetMessage(string pKey, GUIKnightRiderType pType, string pMessage)
        {
            if (string.IsNullOrEmpty(pMessage))
            {
                SetMessage(pKey, pType);
                return;
            }
            Message = pMessage;
            Status = pType;
        }

        /// <summary>
        /// A known LogCode shows its localized text, or "Error code: message" without one; any other code shows
        /// the message as it is.
        /// </summary>
        public void SetMessage(int pCode, GUIKnightRiderType pType, string pMessage)
        {
            if (Enum.IsDefined(typeof(LogCode), pCode))
            {
                string strLocalized = LocalizedStrings.getString(((LogCode)pCode).ToString());
                Message = !string.IsNullOrEmpty(strLocalized) ? strLocalized : "Error " + pCode + ": " + pMessage;
            }
            else
            {
                Message = pMessage;
            }
            Status = pType;
        }

        public void ClearMessage()
        {
            Message = string.Empty;
            Status = GUIKnightRiderType.None;
        }
    }
}
