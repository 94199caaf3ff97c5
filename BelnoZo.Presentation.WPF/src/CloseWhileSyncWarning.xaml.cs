/*
 * Code-behind for a warning window whose view model is created and bound as its data context
 * before the XAML components load. Its two buttons only relay clicks: each handler raises the
 * matching parameterless event, continueClicked or exitClicked. The decision is left to whatever
 * subscribed, so the window itself changes no state.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Logging;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for CloseWhileSyncWarning.xaml
    /// </summary>
    public partial class CloseWhileSyncWarning : BaseWindow, ICloseWhileSyncWarning
    {
        private CloseWhileSyncWarningViewModel _vwmCloseWhileSyncWarning;

        public CloseWhileSyncWarning()
        {
            _vwmCloseWhileSyncWarning = new CloseWhileSyncWarningViewModel();
            this.DataContext = _vwmCloseWhileSyncWarning;
            InitializeComponent();
        }

        #region Events
        public event ClickEventHandler continueClicked;

        public event ClickEventHandler exitClicked;
        #endregion

        #region Public interface ICloseWhileSyncWarning

        //-----------------------------------------------------------------------------------------
        // Implementation of IForm was moved from ICloseWhileSyncWarning to BaseWindow due
        // to referencing problems of callers of BaseWindow.showDialog(), e.g. ambiguous invocation
        //-----------------------------------------------------------------------------------------

        #region Private event handler
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising the event when no handler is attached, because invoking
            // a null delegate throws a NullReferenceException.
            if (continueClicked != null)
            {
                continueClicked();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // This is the same guard as on the continue button, so with no subscriber a click does
            // nothing.
            if (exitClicked != null)
            {
                exitClicked();
            }
        }

        #endregion

        #endregion

    }
}
