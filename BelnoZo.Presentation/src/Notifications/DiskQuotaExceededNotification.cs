/*
 * Notification for an exceeded disk quota, with constant title, text and wait flag and a FAQ link
 * taken from settings, which a click opens in the browser.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class DiskQuotaExceededNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.QUOTA_EXCEEDED; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            get { return Settings.QuotaExceededFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            // A null or empty FAQ setting skips the browser, so the click then has no effect.
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
