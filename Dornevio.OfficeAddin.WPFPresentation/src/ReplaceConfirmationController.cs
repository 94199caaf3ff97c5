using Dornevio.OfficeAddin.WPFPresentation.Properties;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    /// <summary>
    /// Controller class for the replace confirmation dialog.
    /// </summary>
    public class ReplaceConfirmationController
    {
        IReplaceConfirmationView confirmationView;
        bool _restrictFileSize;
        int _fileSize;
        bool _replace;
        bool _alwaysAsk;
        
        /// <summary>
        /// Specifies whether to ask always or not
        /// </summary>
        public bool AlwaysAsk
        {
            get { return _alwaysAsk; }
            set { _alwaysAsk = value; }
        }

        /// <summary>
        /// Specifies whether to restrict by file size or not
        /// </summary>
        public bool RestrictFileSize
        {
            get { return _restrictFileSize; }
            set { _restrictFileSize = value; }
        }

        /// <summary>
        /// Minimum file size to ask for confirmation before replacing
        /// </summary>
        public int FileSize
        {
            // Stored as given with no range check; its unit is whatever the view reports.
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        /// <summary>
        /// Create instance of controller
        /// </summary>
        public ReplaceConfirmationController()
        {
            // Each controller owns one view and subscribes once, so repeated calls reuse the same
            // handler.
            confirmationView = new ReplaceConfirmationView();
            confirmationView.ReplaceConfirmed += confirmationView_ReplaceConfirmed;
        }
        /// <summary>
        /// Event handler for replace confirmed event
        /// </summary>
        /// <param name="source">source of event</param>
        /// <param name="eventArgs">event arguments</param>
        void confirmationView_ReplaceConfirmed(object source, ReplaceConfirmedEventArgs eventArgs)
        {
            // Copies every choice from the event, overwriting any values a caller set through the
            // properties.
            this._restrictFileSize = eventArgs.RestrictFileSize;
            this._fileSize = eventArgs.FileSize;
            this._replace = eventArgs.Replace;
            this._alwaysAsk = eventArgs.AskAlways;
        }
        /// <summary>
        /// Get confirmation from user by calling confirmation view
        /// </summary>
        /// <param name="basedOnSize">Flag specifies whether to prompt based on file size</param>
        /// <param name="minSize">Minimum file size</param>
        /// <returns>true on replace confirmed. false on cancel</returns>
        public bool GetConfirmation(bool basedOnSize, int minSize)
        {
            // Blocks until the view finishes; the answer arrives through the ReplaceConfirmed
            // handler, which must run before this returns.
            confirmationView.GetConfirmation(basedOnSize, minSize);
            // Still holds the previous answer, or false on first use, if the view closed without
            // raising ReplaceConfirmed.
            return _replace;
        }
    }
}
