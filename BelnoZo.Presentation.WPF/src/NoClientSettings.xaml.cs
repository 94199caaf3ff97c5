/*
 * Offers two buttons, OK and proxy settings, each raising its own event with no data. When nothing
 * is subscribed, a click does nothing.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Told when the client settings can't be fetched (068 NoClientSettingsController).
    /// </summary>
    public partial class NoClientSettings : BaseWindow, INoClientSettings
    {
        public NoClientSettings()
        {
            InitializeComponent();
        }

        public event ClickEventHandler OkClicked;
        public event ClickEventHandler OpenProxySettingsClicked;

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            OkClicked?.Invoke();
        }

        private void btnProxySettings_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the event; the settings themselves are opened by whatever subscribes.
            OpenProxySettingsClicked?.Invoke();
        }
    }
}
