/*
 * Sends a SendFolderLink controller task that shares a workspace path with a list of email
 * addresses. It carries optional expiry, notification, message and access password, plus
 * read-write or read-only access, and logs the result.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BelnoZo.Business.API 
{
    public class SendFolderLinkApiTask : BaseCtrllerLoggedOnApiTask<BaseApiResponse> 
	{
		private Guid _gidRequestId = Guid.Empty;
        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(SendFolderLinkApiTask).Name);

        public SendFolderLinkApiTask(Account pAcc, Workspace pWs, string pPath, List<string> pEmails, int pExpiryDays, int pExpiryDownloads, bool pNotify, string pAccessPassword, string pMessage, bool pAllowChanges)
            : base(pAcc)
        {
			StringArguments["Task"] = "SendFolderLink";
			StringArguments["LocationID"] = Settings.LocationID.ToString();
			StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
			StringArguments["FileserverName"] = pWs.Name;

            // Local separators become slashes and a leading slash is added, so "a\b" on Windows
            // becomes "/a/b".
            pPath = pPath.Replace(Path.DirectorySeparatorChar, '/');
            if (!pPath.StartsWith("/")) pPath = "/" + pPath;
			
			StringArguments["Path"] = pPath;

			// Emails go into the array arguments, not the string ones.
			ArrayArguments["Emails"] = pEmails;
            
            // A negative value leaves the limit out entirely, while zero is sent as "0".
            if (pExpiryDays >= 0)
                StringArguments["ExpiryDays"] = pExpiryDays.ToString();

            if (pExpiryDownloads >= 0)
                StringArguments["ExpiryDownloads"] = pExpiryDownloads.ToString();

            // Sent as the bool's text, "True" or "False".
            StringArguments["Notify"] = pNotify.ToString();

            // A null or empty message or password is left out.
            if (!string.IsNullOrEmpty(pMessage))
                StringArguments["Message"] = pMessage.ToString();

            if (!string.IsNullOrEmpty(pAccessPassword))
                StringArguments["AccessPassword"] = pAccessPassword.ToString();

			// Access is always sent, chosen by the flag.
			StringArguments["Access"] = (pAllowChanges) ? "ReadWrite" : "ReadOnly";
		}

        override public void runHandler(BaseApiResponse pResponse) 
		{
            if (pResponse.Success) 
			{
                log.Info("SendFolderLink Api Task completed successfully!");
            } 
			else 
			{
                log.Info("SendFolderLink Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);  
			}
		}
	}
}
