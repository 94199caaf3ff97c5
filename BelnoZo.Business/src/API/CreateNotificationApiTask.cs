/*
 * Builds the request arguments for the CreateNotification server task on behalf of a logged-on
 * account. It keeps the path so that runHandler can log whether the server accepted the
 * notification.
 */
using System;
using Logging;
using BelnoZo.Branding;

namespace BelnoZo.Business.API
{
    public class CreateNotificationApiTask : BaseCtrllerLoggedOnApiTask<CreateNotificationApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(CreateNotificationApiTask).Name);

        private String _strPath;

        public CreateNotificationApiTask(Account pAccount, Workspace pWorkspace, NotificationType pType, String pPath) : base(pAccount)
        {
            _strPath = pPath;
            // StringArguments keys become the request fields. The workspace's Name is sent as
            // FileserverName, the account password is included, and the enum value is sent by its
            // member name, such as "Weekly".
            StringArguments["Task"] = "CreateNotification";
            StringArguments["Password"] = pAccount.Password;
            StringArguments["FileserverName"] = pWorkspace.Name;
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
            StringArguments["Type"] = pType.ToString();
            StringArguments["Path"] = pPath;
        }

        /// <summary>
        /// Success and failure are both logged at Info level. Neither path throws or retries.
        /// </summary>
        public override void runHandler(CreateNotificationApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("Created a notification for " + _strPath);
            }
            else
            {
                log.Info("Could not create a notification for " + _strPath);
            }
        }

    }
}
