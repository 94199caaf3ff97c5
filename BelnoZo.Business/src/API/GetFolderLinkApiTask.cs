/*
 * Requests a share link for a folder inside a workspace for a logged-on account, placing all
 * options into the request arguments in the constructor; the handler only logs the result.
 */
using System;
using System.IO;

using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Same as the prideria task but for a folder; subfolders are always shown and LocationID and
    /// ClientVersion are not sent.
    /// </summary>
    public class GetFolderLinkApiTask : BaseCtrllerLoggedOnApiTask<GetFolderLinkApiResponse>
    {
        private Workspace _objWorkspace;
        private Guid _gidRequestId = Guid.Empty;

        public GetFolderLinkApiTask(Account pAcc, Workspace pWs, string pPath, int pExpiryDays,
            int pExpiryDownloads, bool pNotify, string pAccessPassword, string pAccessType, bool pRequireIdent)
            : base(pAcc)
        {
            _objWorkspace = pWs;

            StringArguments["Task"] = "GetFolderLink";
            StringArguments["Notify"] = pNotify.ToString();
            StringArguments["FileserverName"] = pWs.Name;
            // Fixed to "True" for folder links, whatever the caller passes.
            StringArguments["ShowSubDirs"] = bool.TrueString;

            // bool.TrueString and bool.FalseString give "True" and "False", the same text
            // bool.ToString produces for the other flags.
            StringArguments["RequireIdent"] = pRequireIdent ? bool.TrueString : bool.FalseString;

            // Same path normalisation as the prideria: local separators become '/', with one
            // leading '/'.
            pPath = pPath.Replace(Path.DirectorySeparatorChar,
                '/');
            // On Windows "Team\Docs" becomes "/Team/Docs"; where the separator is already '/',
            // only the leading slash is added.
            if (!pPath.StartsWith("/"))
                pPath = "/" + pPath;
            StringArguments["Path"] = pPath;


            // A negative value leaves the argument out, but zero is sent: -1 sends nothing, 0
            // sends "0". The download limit below follows the same rule.
            if (pExpiryDays >= 0)
                StringArguments["ExpiryDays"] = pExpiryDays.ToString();

            if (pExpiryDownloads >= 0)
                StringArguments["ExpiryDownloads"] = pExpiryDownloads.ToString();

            // The access password and access type are sent only when non-empty.
            if (!String.IsNullOrEmpty(pAccessPassword))
                StringArguments["AccessPassword"] = pAccessPassword.ToString();

            if (!String.IsNullOrEmpty(pAccessType))
                StringArguments["Access"] = pAccessType;
        }

        /// <summary>
        /// Kept on the task for the caller and not added to the request arguments.
        /// </summary>
        public Guid RequestId
        {
            get { return _gidRequestId; }
            set { _gidRequestId = value; }
        }

        public override void runHandler(GetFolderLinkApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("GetFolderLink Api Task completed successfully!");
            }
            else
            {
                log.Info("GetFolderLink Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetFolderLinkApiTask).Name);
    }
}
