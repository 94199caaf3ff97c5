/*
 * Sends a SendPrideRia controller task for a workspace path and a list of email addresses, with
 * optional expiry, notify, message and password arguments, and logs the outcome.
 */
using System.Collections.Generic;
using System;

namespace BelnoZo.Business.API 
{
    public class SendPrideRiaApiTask : BaseCtrllerLoggedOnApiTask<BaseApiResponse> 
	{
		private Guid _gidRequestId = Guid.Empty;
        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(SendPrideRiaApiTask).Name);

        public SendPrideRiaApiTask(Account pAcc, Workspace pWs, string pPath, List<string> pEmails, int pExpiryDays, 
                                   int pExpiryDownloads, bool pNotify, string pAccessPassword, string pMessage, string pAccessType)
		: base (pAcc) 
		{
			StringArguments["Task"] = "SendPrideRia";
			StringArguments["LocationID"] = Settings.LocationID.ToString();
			StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
            StringArguments["FileserverName"] = pWs.Name;

            // Separators become slashes and a leading slash is added, so "x" becomes "/x".
            pPath = pPath.Replace(System.IO.Path.DirectorySeparatorChar, '/');
            if (!pPath.StartsWith("/")) pPath = "/" + pPath;
			
			StringArguments["Path"] = pPath;

            ArrayArguments["Emails"] = pEmails;
            
            // Negative expiry values drop the argument; zero or more are sent as numbers.
            if (pExpiryDays >= 0)
                StringArguments["ExpiryDays"] = pExpiryDays.ToString();
            if (pExpiryDownloads >= 0)
                StringArguments["ExpiryDownloads"] = pExpiryDownloads.ToString();

            StringArguments["Notify"] = pNotify.ToString();

            if (!String.IsNullOrEmpty(pMessage))
                StringArguments["Message"] = pMessage.ToString();
            if (!String.IsNullOrEmpty(pAccessPassword))
                StringArguments["AccessPassword"] = pAccessPassword.ToString();
			// Access is free text from the caller and is left out entirely when null or empty, so
			// no default access is sent.
			if (!String.IsNullOrEmpty(pAccessType))
			{
				StringArguments["Access"] = pAccessType;
			}
		}

		/// <summary>
		/// Holds a request ID for callers. It starts as Guid.Empty, and nothing in this class reads
		/// or sends it.
		/// </summary>
		public Guid RequestId
		{
			get {
				return _gidRequestId;
			}
			set {
				_gidRequestId = value;
			}
		}
        override public void runHandler(BaseApiResponse pResponse) 
		{
            if (pResponse.Success) 
			{
                log.Info("SendPrideRia Api Task completed successfully!");
            } 
			else 
			{
                log.Info("SendPrideRia Api Task was not successful.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);  
			}
		}
	}
}
