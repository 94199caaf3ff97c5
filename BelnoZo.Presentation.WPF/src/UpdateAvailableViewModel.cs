/*
 * Holds the number of days left for the update notice and derives from it whether continuing is
 * allowed.
 */
namespace BelnoZo.Presentation.WPF
{
    public class UpdateAvailableViewModel : ViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateAvailableViewModel()
        {
            _intDaysRemaining = 0; 
        }

        #region Private Members

        /// <summary>
        /// Days remaining
        /// </summary>
        private int? _intDaysRemaining;

        #endregion

        #region Public Members

        /// <summary>
        /// The number of remaining days
        /// </summary>
        public int? DaysRemaining
        {
            get { return _intDaysRemaining; }
            set
            {
                _intDaysRemaining = value;
                onPropertyChanged("DaysRemaining");
                // CanContinue is computed from the same field, so its notification is raised here
                // too; without it, bound controls would keep the old state.
                onPropertyChanged("CanContinue");
            }
        }

        /// <summary>
        /// Can continue
        /// </summary>
        public bool CanContinue
        {
            // Uses a lifted comparison on int?: 3 or 0 give true, -1 gives false, and null gives
            // false. With the constructor's 0 it starts out true.
            get { return (_intDaysRemaining >= 0); }
        }

        #endregion
    }
}
