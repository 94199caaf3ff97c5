/*
 * Notification announcing a new workspace on the server; it has no FAQ link, and a click turns on
 * the shared setting for showing unimported vaults before showing the dashboard.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
    public class NewWorkspaceNotification : BaseNotification
    {
        public override GUIMessageCode Title
        {
            get { return GUIMessageCode.NOTIFICATION_TITLE_MESSAGE; }
            set { }
        }
        public override GUIMessageCode Text
        {
            get { return GUIMessageCode.NEW_SERVER_WORKSPACE; }
            set { }
        }
        public override bool Wait
        {
            get { return true; }
            set { }
        }
        public override string Url {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// The setting is written first and then the dashboard is shown; nothing here resets the
        /// flag afterwards.
        /// </summary>
        public override void onClick()
        {
            // Tell Dashboard to show unimported volumes!
            Settings.ShowUnimportedVaults = true;

            // go to dashboard
            GUIManager.show(new DashboardFormInfo());
        }
    }
}
