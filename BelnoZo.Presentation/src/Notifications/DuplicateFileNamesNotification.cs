/*
 * Notification for duplicate file names, with constant title, text and wait flag and a FAQ link
 * read from settings, which a click opens in the browser.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class DuplicateFileNamesNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.DUPLICATE_FILENAMES; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            // Always true; the setter discards whatever value is assigned.
            set { }
        }
        public override string Url
        {
            get { return Settings.DuplicateFileNamesFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
