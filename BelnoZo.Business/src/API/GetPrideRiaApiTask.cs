/*
 * Requests a share link for one path in a workspace for a logged-on account, with optional expiry
 * days, download limit, message, access password and access type; the handler only logs the
 * result. Unlike the folder link task, it sends the location ID and client version and lets the
 * server decide on subfolders.
 */
using System;
using System.IO;

using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class GetPrideRiaApiTask : BaseCtrllerLoggedOnApiTask<GetPrideRiaApiResponse>
    {
        private Workspace _objWorkspace;
        private Guid _gidRequestId = Guid.Empty;

        public GetPrideRiaApiTask(Account pAcc, Workspace pWs, string pPath, int pExpiryDays,
            int pExpiryDownloads, bool pNotify, string pAccessPassword, string pMessage, string pAccessType,
            bool pRequireIdent)
            : base(pAcc)
        {
            _objWorkspace = pWs;
            StringArguments["Task"] = "GetPrideRia";
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();

            StringArguments["FileserverName"] = pWs.Name;

            StringArguments["RequireIdent"] = pRequireIdent ? bool.TrueString : bool.FalseString;

            // Local separators become '/' and a leading '/' is added if missing, so on Windows
            // "Docs\report.pdf" becomes "/Docs/report.pdf".
            pPath = pPath.Replace(Path.DirectorySeparatorChar,
                '/');
            if (!pPath.StartsWith("/"))
                pPath = "/" + pPath;
            StringArguments["Path"] = pPath;

            // Negative values leave these arguments out, while zero is sent: -1 omits ExpiryDays,
            // and 0 sends "0".
            if (pExpiryDays >= 0)
                StringArguments["ExpiryDays"] = pExpiryDays.ToString();
            if (pExpiryDownloads >= 0)
                StringArguments["ExpiryDownloads"] = pExpiryDownloads.ToString();
            // Notify is sent every time, unlike the message, password and access type, which are
            // left out when null or empty.
            StringArguments["Notify"] = pNotify.ToString();
            if (!String.IsNullOrEmpty(pMessage))
                StringArguments["Message"] = pMessage.ToString();
            if (!String.IsNullOrEmpty(pAccessPassword))
                StringArguments["AccessPassword"] = pAccessPassword.ToString();
            if (!String.IsNullOrEmpty(pAccessType))
                StringArguments["Access"] = pAccessType;
        }

        /// <summary>
        /// Kept on the task for the caller and not part of the request.
        /// </summary>
        public Guid RequestId
        {
            get { return _gidRequestId; }
            set { _gidRequestId = value; }
        }

        public override void runHandler(GetPrideRiaApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetPrideRia Api Task completed successfully!");
            }
            else
            {
                log.Info("GetPrideRia Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetPrideRiaApiTask).Name);
    }
}
