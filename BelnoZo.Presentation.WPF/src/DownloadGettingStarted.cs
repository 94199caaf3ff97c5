/*
 * Window that creates its own view model and binds it as DataContext, then reports its three
 * buttons to listeners through argument-less events declared by IDownloadGettingStarted;
 * setOfflineText swaps the message and which controls are shown.
 */
using System.Windows;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    public partial class DownloadGettingStarted : BaseWindow, IDownloadGettingStarted
    {
        DownloadGettingStartedViewModel _vwmDownloadGettingStarted;

        public DownloadGettingStarted()
        {
            _vwmDownloadGettingStarted = new DownloadGettingStartedViewModel();

            // The DataContext is assigned before InitializeComponent, so it is already in place
            // when the markup's elements are created.
            this.DataContext = _vwmDownloadGettingStarted;

            this.InitializeComponent();
        }

        public event ClickEventHandler viewClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler linkGettingStartedClicked;

        public void setOnlineText()
        {
        }

        /// <summary>
        /// Offline layout: the getting-started text is collapsed and the view button is shown in
        /// its place.
        /// </summary>
        public void setOfflineText()
        {
            lblDownloadGettingStarted.Text = LocalizedStrings.DownloadGettingStarted_lblDownloadGettingStartedOffline;
            txtGettingStarted.Visibility = Visibility.Collapsed;
            btnView.Visibility = Visibility.Visible;
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException.
            if (viewClicked != null)
            {
                viewClicked();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        private void lnkGettingStarted_Click(object sender, RoutedEventArgs e)
        {
            if (linkGettingStartedClicked != null)
            {
                linkGettingStartedClicked();
            }
        }
    }
}
