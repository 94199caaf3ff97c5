/*
 * Builds the request that removes users from a team account. It carries one workspace name and any
 * number of user emails, and sets Task. ToString writes one Workspace element followed by one
 * UserEmail element per list entry, and inserts them right after the opening Body tag of the base
 * message's XML.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    /// <summary>
    /// Represents a CancelUser operation to take place anonymously, to remove a user from a team account.
    /// </summary>
    public class CancelUsersPipeMsg : BasePipeMsg
    {
        private const string
            _strWorkspaceNameTag = "Workspace",
            _strUserEmailTag = "UserEmail";

        private string _strWorkspaceNameElement = "";

        /// <summary>
        /// The list is kept by reference, so emails the caller adds after construction still appear
        /// in ToString. A null list makes ToString throw when the loop runs.
        /// </summary>
        private List<string> _lstUserEmailElements = new List<string>();

        private string WorkspaceName
        {
            set
            {
                _strWorkspaceNameElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strWorkspaceNameElement); }
        }

        private List<string> UserEmails
        {
            set
            {
                _lstUserEmailElements = value;
            }
            get { return _lstUserEmailElements; }
        }

        public CancelUsersPipeMsg(string pAccountName, string pPassword, string pLocationID, string pWorkspaceName, List<string> pUserEmails)
            : base(pAccountName, pPassword, pLocationID)
        {
            WorkspaceName = pWorkspaceName;
            UserEmails = pUserEmails;
            Task = "CancelUsers";
        }

        public override string ToString()
        {
            string _strElementNoXml = "<" + _strWorkspaceNameTag + ">" + _strWorkspaceNameElement + "</" + _strWorkspaceNameTag + ">";
            foreach (string strUserEmail in _lstUserEmailElements)
            {
                // Each email becomes its own UserEmail element and is written exactly as given,
                // with no escaping. An empty list yields only the Workspace element.
                _strElementNoXml += "<" + _strUserEmailTag + ">" + strUserEmail + "</" + _strUserEmailTag + ">";
            }

            // 'Weave' our action into the pipe message container
            string strElement = base.ToString();
            strElement = strElement.Insert(strElement.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, _strElementNoXml); // Work out index of where we will start adding our information
            return strElement;
        }
    }
}
