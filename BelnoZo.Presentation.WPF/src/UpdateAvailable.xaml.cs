using System.Windows;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for UpdateAvailable.xaml
    /// </summary>
    public partial class UpdateAvailable : BaseWindow, IUpdateAvailable
    {
        #region Private Members

        /// <summary>
        /// View Model
        /// </summary>
        private UpdateAvailableViewModel _vwmUpdateAvailable;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateAvailable()
        {
            // View model must exist and be the DataContext before the XAML binds DaysRemaining and
            // CanContinue.
            _vwmUpdateAvailable = new UpdateAvailableViewModel();
            DataContext = _vwmUpdateAvailable;
            InitializeComponent();
        }

        #region Public Methods

        /// <summary>
        /// Download clicked event 
        /// </summary>
        public event ClickEventHandler downloadClicked;

        /// <summary>
        /// Continue clicked event 
        /// </summary>
        public event ClickEventHandler continueClicked;

        /// <summary>
        /// WhatsNew clicked event 
        /// </summary>
        public event ClickEventHandler whatsNewClicked;

        /// <summary>
        /// Set the number of remaining days
        /// </summary>
        /// <param name="pValue"></param>
        public void setDaysRemaining(int? pValue)
        {
            // Null is allowed; with null, CanContinue is false and the Continue button is
            // disabled.
            _vwmUpdateAvailable.DaysRemaining = pValue;
        }

        #endregion

        #region Events

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if (downloadClicked != null)
                downloadClicked();
        }

        /// <summary>
        /// Continue can only be clicked while CanContinue is true.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (continueClicked != null)
                continueClicked();
        }

        /// <summary>
        /// The hyperlink only raises the event; opening any page is left to the handler.
        /// </summary>
        private void lnkWhatsNew_Click(object sender, RoutedEventArgs e)
        {
            if (whatsNewClicked != null)
                whatsNewClicked();
        }

        #endregion

        /// <summary>
        /// Interface implementation: Close method
        /// </summary>
        void IForm.Close()
        {
            base.Close();
        }

        /// <summary>
        /// Interface implementation: Show method
        /// </summary>
        void IForm.Show()
        {
            base.Show();
        }
    }
}
