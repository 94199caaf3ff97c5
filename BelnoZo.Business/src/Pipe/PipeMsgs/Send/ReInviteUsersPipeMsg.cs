/*
 * Builds the pipe message that re-sends workspace invitations to a list of users by email, with a
 * message text. Workspace name and message are escaped by their setters; ToString writes
 * Workspace, then Message, then one UserEmail element per address, and inserts the result into the
 * base body after the body tag.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class ReInviteUsersPipeMsg : BasePipeMsg
    {
        private const string _strWorkspaceNameTag       = "Workspace";
        private const string _strUserEmailTag            = "UserEmail";
        private const string _strMessageTag             = "Message";
        
        private string _strWorkspaceNameElement = "";
        private string _strMessageElement       = "";
        /// <summary>
        /// Addresses are written exactly as supplied; unlike the workspace name and message they
        /// are not passed through EscapeXml.
        /// </summary>
        private List<string> _lstReInvitedUsersEmailElements = new List<string>();

        private string WorkspaceName
        {
            get { return EscapeXml.unEscapeIllegalXml(_strWorkspaceNameElement); }
            set { _strWorkspaceNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string Message
        {
            get { return EscapeXml.unEscapeIllegalXml(_strMessageElement); }
            set { _strMessageElement = EscapeXml.escapeIllegalXml(value); }
        }

        /// <summary>
        /// Stores the caller's list by reference rather than a copy.
        /// </summary>
        private List<string> ReInvitedUserEmails
        {
            get { return _lstReInvitedUsersEmailElements; }
            set { _lstReInvitedUsersEmailElements = value; }
        }

        public ReInviteUsersPipeMsg(string pAccountName, string pPassword, string pLocationID, string pWorkspaceName, string pMessage, List<string> pReInvitedUserEmails) : base(pAccountName, pPassword, pLocationID)
        {
			WorkspaceName       = pWorkspaceName;
			Message             = pMessage;
			ReInvitedUserEmails = pReInvitedUserEmails;

            Task = "ReInviteUsers";
        }

        public override string ToString()
        {
            string strhInsertContents = string.Format("<{0}>{1}</{0}>", _strWorkspaceNameTag, _strWorkspaceNameElement);
            strhInsertContents += string.Format("<{0}>{1}</{0}>", _strMessageTag, _strMessageElement);
            
            // An empty list yields only the Workspace and Message elements; a null list throws
            // here when ToString runs, not in the constructor.
            foreach (string strUserEmail in _lstReInvitedUsersEmailElements)
            {
                strhInsertContents += string.Format("<{0}>{1}</{0}>", _strUserEmailTag, strUserEmail);
            }

            string strReturnContents = base.ToString();
            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strhInsertContents);

            return strReturnContents;
        }
    }
}
