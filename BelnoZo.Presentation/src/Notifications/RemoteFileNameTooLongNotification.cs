/*
 * Notification for a remote file name that is too long; it is the only notification here whose
 * wait flag is false, it has no URL, and clicking it does nothing.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Notifications
{
    public class RemoteFileNameTooLongNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.REMOTE_FILENAME_TOO_LONG; }
            set { }
        }
        public override bool Wait
        {
            get { return false; }
            set { }
        }
        public override string Url
        {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Empty body, so a click has no effect.
        /// </summary>
        public override void onClick()
        {
            // not used
        }
    }
}
