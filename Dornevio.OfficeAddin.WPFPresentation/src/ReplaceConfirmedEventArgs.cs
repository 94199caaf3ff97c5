namespace Dornevio.OfficeAddin.WPFPresentation
{
    /// <summary>
    /// Event arguments for confirmed event 
    /// </summary>
    public class ReplaceConfirmedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Plain settable fields, so the view fills one instance and the controller reads all four
        /// after the event.
        /// </summary>
        private bool _replace;
        private bool _askAlways;
        private bool _restrictFileSize;
        private int _fileSize;
        
        /// <summary>
        /// Replace or not
        /// </summary>
        public bool Replace 
        {
            get { return _replace; }
            set { _replace = value; }
        }
        /// <summary>
        /// Whether to ask always or not
        /// </summary>
        public bool AskAlways
        {
            get { return _askAlways; }
            set { _askAlways = value; }
        }

        /// <summary>
        /// Whether to restrict file size or not
        /// </summary>
        public bool RestrictFileSize
        {
            get { return _restrictFileSize; }
            set { _restrictFileSize = value; }
        }

        /// <summary>
        /// File size constraint to apply
        /// </summary>
        public int FileSize
        {
            // Meaningful only when RestrictFileSize is true; carried through unchanged otherwise.
            get { return _fileSize; }
            set { _fileSize = value; }
        }
    }
}
