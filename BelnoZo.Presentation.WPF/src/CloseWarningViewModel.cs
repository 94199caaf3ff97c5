/*
 * Holds the single do-not-show-again flag for the close warning. The flag starts false, and each
 * set calls onPropertyChanged with the property name.
 */
using BelnoZo.Presentation.Interfaces;


namespace BelnoZo.Presentation.WPF
{
    public class CloseWarningViewModel : ViewModel
    {
        bool _blnDoNotShowAgain;


        public CloseWarningViewModel()
        {
            _blnDoNotShowAgain = false;
        }

        public bool DoNotShowAgain
        {
            get
            {
                return _blnDoNotShowAgain;
            }
            set
            {
                this._blnDoNotShowAgain = value;
                this.onPropertyChanged("DoNotShowAgain");
            }
        }
    }
}
