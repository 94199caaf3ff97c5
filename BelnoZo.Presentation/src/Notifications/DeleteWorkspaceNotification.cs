/*
 * Notification shown after a workspace has been deleted; its text and FAQ link come from a fixed
 * code and a setting, and a click first switches to the dashboard and then opens the FAQ page if
 * one is configured.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class DeleteWorkspaceNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.WORKSPACE_DELETED; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url
        {
            // Read from settings on every access, so a changed setting takes effect without
            // building a new notification.
            get { return Settings.DeleteWorkspaceFAQUrl; }
            set { }
        }

        public override void onClick()
        {
            // go to dashboard
            GUIManager.show(new DashboardFormInfo());
          
            // open FAQ
            if (!string.IsNullOrEmpty(Url)) Browser.go(Url);
        }
    }
}
