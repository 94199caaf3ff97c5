/*
 * Holds the activity window's title and paused flag. Each setter raises onPropertyChanged with the
 * property's name.
 */
namespace BelnoZo.Presentation.WPF
{
    public class ActivityViewModel : ViewModel
    {
        string _strTitle;
        bool _blnIsPaused;

        public ActivityViewModel()
        {
            // Starts with the title "empty" and not paused until the window sets them.
            this._strTitle = "empty";
            this._blnIsPaused = false;
        }

        public string Title
        {
            get { return this._strTitle; }
            set
            {
                // Notification is raised even when the new value equals the old one.
                this._strTitle = value;
                this.onPropertyChanged("Title");
            }
        }

        public bool IsPaused
        {
            get { return this._blnIsPaused; }
            set
            {
                this._blnIsPaused = value;
                this.onPropertyChanged("IsPaused");
            }
        }

    }
}
