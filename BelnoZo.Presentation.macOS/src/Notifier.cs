/*
 * Shows macOS user notifications and runs a callback when one is clicked. A single instance
 * subscribes to the default notification center. ShowNotification records each callback under its
 * title plus text, the presentation handler shows only notifications with a recorded callback, and
 * the activation handler runs that callback once and forgets it. The two notify overloads differ
 * only in how title and text are built.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using Logging;
using BelnoZo.Presentation;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    public class Notifier
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(Notifier));

        /// <summary>
        /// Keyed by title concatenated with informative text; a second notification with the same
        /// title and text replaces the earlier callback.
        /// </summary>
        private Dictionary<string, Action> _clickActions = new Dictionary<string, Action>();

        private Notifier()
        {
            NSUserNotificationCenter.DefaultUserNotificationCenter.DidActivateNotification += Center_DidActivateNotification;
            NSUserNotificationCenter.DefaultUserNotificationCenter.ShouldPresentNotification += Center_ShouldPresentNotification;
        }

        public void notify(ISpecificNotification pNotification)
        {
            // Title and Text are used directly as format strings with the app name as {0}; unlike
            // the other overload, a FormatException here is not caught.
            ShowNotification(string.Format(pNotification.Title, BrandSettings.AppDisplayName), string.Format(pNotification.Text, BrandSettings.AppDisplayName), () =>
            {
                pNotification.onClick();
                pNotification.NotifyFinished();
            });
        }

        public void notify(INotification pNotification)
        {
            // The text is formatted once, with the app name plus the notification's args, so
            // braces inside those args are kept as literal text.
            ShowNotification(string.Format(GetLocalizedMessage(pNotification.Title), BrandSettings.AppDisplayName), GetLocalizedMessage(pNotification.Text, pNotification.TextFormatArgs), () =>
            {
                pNotification.onClick();
                pNotification.NotifyFinished();
            });
        }

        private string GetLocalizedMessage(GUIMessageCode pCode, params string[] pTextFormatArgs)
        {
            // {0} is always the app display name and the caller's arguments follow as {1}, {2} and
            // so on; e.g. args ["a.txt"] give [app name, "a.txt"].
            List<string> objects = new List<string>();
            objects.Add(BrandSettings.AppDisplayName);
            if (pTextFormatArgs != null)
                objects.AddRange(pTextFormatArgs);
            try
            {
                return string.Format(LocalizedStrings.getString(pCode.ToString()), objects.ToArray());
            }
            catch (FormatException)
            {
                //message format least likely guilty but just in case.
                return LocalizedStrings.getString(pCode.ToString());
            }
        }

        private void Center_DidActivateNotification(object sender, UNCDidActivateNotificationEventArgs e)
        {
            var key = e.Notification.Title + e.Notification.InformativeText;
            // Removing the entry after the call means a second activation with the same title and
            // text does nothing unless it was shown again.
            if (_clickActions.ContainsKey(key))
            {
                _clickActions[key]();
                _clickActions.Remove(key);
            }
        }

        private bool Center_ShouldPresentNotification(NSUserNotificationCenter center, NSUserNotification notification)
        {
            var key = notification.Title + notification.InformativeText;
            // Returning true lets the center display the notification even while the app is
            // frontmost; only notifications with a recorded callback qualify.
            return _clickActions.ContainsKey(key);
        }

        private void ShowNotification(string title, string text, Action clickAction)
        {
            // The callback is stored before the notification is built, under the same title+text
            // key that both handlers rebuild from the delivered notification.
            _clickActions[title+text] = clickAction;
            NSUserNotification notification = null;
            try
            {
                notification = new NSUserNotification();
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Could not send notification : {0}", ex));
                return;
            }

            notification.Title = title;
            notification.InformativeText = text;
            notification.DeliveryDate = (NSDate)DateTime.Now;
            notification.SoundName = NSUserNotification.NSUserNotificationDefaultSoundName;
            NSUserNotificationCenter.DefaultUserNotificationCenter.ScheduleNotification(notification);
        }

        public static Notifier Instance { get; } = new Notifier();
    }
}
