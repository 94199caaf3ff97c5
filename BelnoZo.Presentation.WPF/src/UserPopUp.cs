using System.Windows;
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Message boxes shown on the GUI thread (written for the build after the macOS UserPopUp in 015). The
    /// accept/cancel box blocks and gives true for OK; the OK box returns at once when called off the GUI thread.
    /// </summary>
    public class UserPopUp : IUserPopUp
    {
        public bool ShowAcceptCancelPopUp(string header, string body, PopUpIcon icon)
        {
            var threadswitcher = new TypeSafeThreadSwitcher<bool, string, string, PopUpIcon>(ThreadSwitcherFactory.GuiSwitcher);
            if (threadswitcher.SwitchRequired)
            {
                return threadswitcher.run(ShowAcceptCancelPopUp, header, body, icon);
            }
            return MessageBox.Show(body, header, MessageBoxButton.OKCancel, ToImage(icon)) == MessageBoxResult.OK;
        }

        public void ShowOkPopUp(string header, string body, PopUpIcon icon)
        {
            var threadswitcher = new TypeSafeAsyncThreadSwitcher<string, string, PopUpIcon>(ThreadSwitcherFactory.GuiSwitcher);
            if (threadswitcher.SwitchRequired)
            {
                threadswitcher.runAsync(ShowOkPopUp, header, body, icon);
                return;
            }
            MessageBox.Show(body, header, MessageBoxButton.OK, ToImage(icon));
        }

        private static MessageBoxImage ToImage(PopUpIcon icon)
        {
            switch (icon)
            {
                case PopUpIcon.Warning:
                    return MessageBoxImage.Warning;
                case PopUpIcon.Error:
                    return MessageBoxImage.Error;
                default:
                    return MessageBoxImage.Information;
            }
        }
    }
}
