/*
 * Shows a fixed "action required" notification whose title, text, wait flag and help link come
 * from constants and settings, and a click opens that help link in the browser when one is
 * configured.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class ActionRequiredNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            // Assignments are thrown away, so the title always stays the general notification
            // title.
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.ACTION_REQUIRED; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            get { return Settings.ActionRequiredFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            // A null or empty setting skips the browser, so the click then does nothing.
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
