/*
 * Notification warning that local disk space is low; title, text and wait flag are fixed, and a
 * click opens the FAQ page from settings if that setting holds a value.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class LocalDiskSpaceWarningNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.LOCAL_DISK_FULL; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            get { return Settings.LocalDiskSpaceWarningFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            // When the setting is null or empty the browser is not opened and the click does
            // nothing.
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
