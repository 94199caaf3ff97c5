/*
 * A two-button window that only forwards clicks: the reboot and quit buttons each raise their own
 * parameterless event, and the subscriber does whatever restarting or quitting follows.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Asks for a restart of the computer (068 RebootRequiredController).
    /// </summary>
    public partial class RebootRequired : BaseWindow, IRebootRequired
    {
        public RebootRequired()
        {
            InitializeComponent();
        }

        public event ClickEventHandler rebootClicked;
        public event ClickEventHandler quitClicked;

        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, the click does nothing.
            rebootClicked?.Invoke();
        }

        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            quitClicked?.Invoke();
        }
    }
}
