/*
 * Shows a taskbar popup for either a localized INotification or an ISpecificNotification whose
 * text is used as given. It fills in the message and title, calls the base class's Notify, and
 * relays clicks and the end of the animation back to the notification object it was built from.
 * Only one of the two notification fields is set per instance, which is why every handler checks
 * its field for null. Clicking the close image sets a flag so that the same click does not also
 * reach onClick.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Branding;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaktionslogik für Notifier.xaml
    /// </summary>
    public partial class Notifier : TaskbarNotifier
    {
        private INotification n;
        private ISpecificNotification s;
        /// <summary>
        /// Set by the close image so the window's MouseUp handler skips onClick.
        /// </summary>
        private bool _blnCloseNotifier = false;


        public Notifier(INotification pNotification)
        {
            InitializeComponent();
            Show();
            n = pNotification;
            txtMessage.Text = GetLocalizedMessage(pNotification.Text, pNotification.TextFormatArgs);
            // The title is formatted with only the app display name as an argument.
            lblTitle.Content = GetLocalizedMessage(pNotification.Title);
            _blnWait = pNotification.Wait;
            Notify();
            this.MouseUp += Notifier_MouseUp;
            animationFinished += Notifier_animationFinished;
        }

        public Notifier(ISpecificNotification pNotification)
        {
            InitializeComponent();
            Show();
            s = pNotification;
            txtMessage.Text = s.Text;
            lblTitle.Content = s.Title;
            _blnWait = pNotification.Wait;
            Notify();
            this.MouseUp += Specific_MouseUp;
            animationFinished += Secific_animationFinished;
        }

        void Notifier_animationFinished()
        {
            if (n != null)
            {
                n.NotifyFinished();
            }
        }

        /// <summary>
        /// For an INotification the popup is hidden after the callback; the ISpecificNotification
        /// handler below never hides it.
        /// </summary>
        void Notifier_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_blnCloseNotifier && n != null)
            {
                n.onClick();
            }
            HideNotifier();
        }

        private string GetLocalizedMessage(GUIMessageCode pCode, params string[] pTextFormatArgs)
        {
            // The app display name is always argument {0}, and caller arguments follow from {1}.
            // With arguments ["x"], a format "{0}: {1}" gives the display name, a colon and x.
            List<string> lFormatArgs = new List<string>();
            lFormatArgs.Add(BrandSettings.AppDisplayName);
            if (pTextFormatArgs != null)
            {
                lFormatArgs.AddRange(pTextFormatArgs);
            }
            try
            {
                var frmt = Presentation.Interfaces.Properties.LocalizedStrings.getString(pCode.ToString());

                var args = lFormatArgs.ToArray();
                return string.Format(frmt, args);
            }
            catch (System.FormatException ex)
            {
                // A format that refers to more arguments than were supplied throws
                // FormatException, and the raw localized string is shown instead.
                return Presentation.Interfaces.Properties.LocalizedStrings.getString(pCode.ToString());
            }
        }

        private void Specific_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_blnCloseNotifier && s != null)
            {
                s.onClick();
            }
        }

        void Secific_animationFinished()
        {
            if (s != null)
            {
                s.NotifyFinished();
            }
        }

        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            ForceHidden();
        }

        private void HideNotifier()
        {
            // Clearing the wait flag and setting DisplayState to Opened hands the closing over to
            // the TaskbarNotifier state handling.
            _blnWait = false;
            DisplayState = DisplayStates.Opened;
        }

        private void Image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag must be set before hiding, because this MouseUp reaches the image first and
            // then bubbles up to the window's MouseUp handler.
            _blnCloseNotifier = true;
            HideButton_Click(sender, new RoutedEventArgs());
            
        }
    }
}
