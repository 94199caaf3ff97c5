/*
 * Notification for a workspace that could not be mounted, with fixed title, text and wait flag and
 * a click that opens the mount FAQ page from settings when it is set.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class MountFailedNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.WORKSPACE_MOUNT_FAILED; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            get { return Settings.UnableToMountFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            // A null or empty FAQ setting leaves the click without effect.
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
