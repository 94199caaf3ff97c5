/*
 * Shows a close warning dialog bound to its own CloseWarningViewModel. When OK is clicked, it
 * passes the dialog's do-not-show-again choice to any okClicked subscribers.
 */
using BelnoZo.Presentation.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace BelnoZo.Presentation.WPF
{
    public partial class CloseWarning : BaseWindow,ICloseWarning
    {
        CloseWarningViewModel _vwmCloseWarning;

        public event closeWarningOkClicked okClicked;


        public CloseWarning()
        {
            _vwmCloseWarning = new CloseWarningViewModel();
            // DataContext is set before InitializeComponent so that the elements it creates bind
            // to this view model.
            this.DataContext = _vwmCloseWarning;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (okClicked != null)
            {
                okClicked(this._vwmCloseWarning.DoNotShowAgain);
            }
        }
    }
}
