/*
 * Invites a list of email addresses to a workspace path for a logged-on account, sending the
 * access level and the folder-link, widget, email-to-folder and invite permissions as request
 * arguments; the handler does nothing with the response.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class InviteUserApiTask : BaseCtrllerLoggedOnApiTask<BaseApiResponse>
    {
        private Workspace _objWorkspace;
        private bool _blnAllowFolderLink;
        private bool _blnAllowWidget;
        private bool _blnAllowInvite;
        private List<string> _lstEmails = new List<string>();
        private WorkspaceAccessType _enmAccessType = WorkspaceAccessType.None;
        private bool _blnAllowEmaiL2Folder = true;

        private IPermissionFactory UserFactory
        {
            get { return PermissionFactory.getInstance(); }
        }

        /// <summary>
        /// Sets all arguments here; the path gets the same separator and leading-slash
        /// normalisation as the share link tasks, so "Team\Docs" on Windows becomes "/Team/Docs".
        /// </summary>
        public InviteUserApiTask(
            Account pAccount,
            Workspace pWorkspace,
            string pMessage,
            List<string> pEmails,
            WorkspaceAccessType pAccessType,
            bool pAllowFolderLink,
            bool pAllowWidget,
            bool pAllowEmail2Folder,
            bool pAllowInvite, 
            string pPath)
            : base(pAccount)
        {
            _objWorkspace = pWorkspace;
            _enmAccessType = pAccessType;
            _blnAllowFolderLink = pAllowFolderLink;
            _blnAllowWidget = pAllowWidget;
            _blnAllowEmaiL2Folder = pAllowEmail2Folder;
            _blnAllowInvite = pAllowInvite;
            _lstEmails = pEmails;

            pPath = pPath.Replace(Path.DirectorySeparatorChar, '/');
            if (!pPath.StartsWith("/"))
                pPath = "/" + pPath;

            StringArguments["Task"] = "InviteUser";
            StringArguments["FileserverName"] = _objWorkspace.Name;
            StringArguments["Message"] = pMessage;
            // The access level is sent as the enum member name returned by ToString.
            StringArguments["Access"] = _enmAccessType.ToString();
            // The email-to-folder permission is sent under the name "OpenEmail2Folder".
            StringArguments["OpenEmail2Folder"] = _blnAllowEmaiL2Folder.ToString();
            StringArguments["AllowFolderLink"] = _blnAllowFolderLink.ToString();
            StringArguments["AllowWidget"] = _blnAllowWidget.ToString();
            StringArguments["AllowInvite"] = _blnAllowInvite.ToString();
            StringArguments["Path"] = pPath;
            // The addresses go into ArrayArguments as a list, not into StringArguments as a single
            // string.
            ArrayArguments["Emails"] = _lstEmails;
        }

        /// <summary>
        /// Reads from ArrayArguments, so it returns whatever list is stored under "Emails" at the
        /// time of the call.
        /// </summary>
        public List<string> Emails
        {
            get { return ArrayArguments["Emails"]; }
        }

        public override void runHandler(BaseApiResponse pResponse)
        {
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(InviteUserApiTask));
    }
}
