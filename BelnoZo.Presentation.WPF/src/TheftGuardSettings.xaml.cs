using System.Windows;
using System.Windows.Controls;

using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for TheftGuardSettings.xaml
    /// </summary>
    public partial class TheftGuardSettings : BaseWindow, ITheftGuardSettings
    {
        #region Private Members

        /// <summary>
        /// View Model
        /// </summary>
        private TheftGuardSettingsViewModel _vwmTheftGuardSettings;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public TheftGuardSettings()
        {
            // DataContext is set before InitializeComponent so the ID and description bindings
            // resolve on load.
            _vwmTheftGuardSettings = new TheftGuardSettingsViewModel();
            DataContext = _vwmTheftGuardSettings;
            InitializeComponent();
        }

        #region Public Methods

        /// <summary>
        /// Ok clicked event 
        /// </summary>
        public event genericEventHandler<string> okClicked;

        /// <summary>
        /// Cancel clicked event 
        /// </summary>
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Get current description
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            // The TextBox binds with UpdateSourceTrigger=PropertyChanged, so this holds the text
            // as typed even before focus leaves the box.
            return _vwmTheftGuardSettings.Description;
        }

        /// <summary>
        /// Set new description
        /// </summary>
        /// <param name="pValue"></param>
        public void SetDescription(string pValue)
        {
            _vwmTheftGuardSettings.Description = pValue;
        }

        /// <summary>
        /// Set TheftGuard ID
        /// </summary>
        /// <param name="pValue"></param>
        public void SetTheftGuardID(string pValue)
        {
            // Shown as the header line only; the user cannot edit it.
            _vwmTheftGuardSettings.TheftGuardID = pValue;
        }
        #endregion

        #region Events

        /// <summary>
        /// Passes the current description to the handler, so handlers need not call GetDescription.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (okClicked != null)
                okClicked(_vwmTheftGuardSettings.Description);
        }

        /// <summary>
        /// Raised for the Cancel button and, through IsCancel, the Escape key.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
                cancelClicked();
        }

        #endregion

        /// <summary>
        /// Interface implementation: Close method
        /// </summary>
        void IForm.Close()
        {
            // Forwards to the window's Close so the dialog can be driven through the interface.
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
