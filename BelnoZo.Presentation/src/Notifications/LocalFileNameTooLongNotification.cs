/*
 * Notification for a local file name that is too long; title, text and wait flag are fixed, and a
 * click opens the FAQ page named in settings when it is set.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class LocalFileNameTooLongNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.LOCAL_FILENAME_TOO_LONG; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            get { return Settings.LocalFileNameTooLongFAQUrl; }
            // The setter discards the value; the link is always read from settings.
            set { }
        }

        public override void onClick()
        {
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
