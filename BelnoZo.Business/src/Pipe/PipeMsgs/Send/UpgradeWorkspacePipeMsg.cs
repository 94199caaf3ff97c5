/*
 * Builds the XML text of an UpgradeWorkspace request. The constructor passes the credentials to
 * the base message, sets the task name, and stores the workspace name and type in escaped form.
 * ToString takes the base message text and inserts a Name element and a Type element just after
 * the body tag.
 */
using System;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    /// <summary>
    /// UpgradeWorkspace request: a workspace name plus the type to upgrade to.
    /// </summary>
    public class UpgradeWorkspacePipeMsg : BasePipeMsg
    {
        protected const string _strWorkspaceNameTag    = "Name";
        protected const string _strTypeTag              = "Type";

		protected string _strWorkspaceName = "";
		protected string _strType          = "";

        /// <summary>
        /// The setter escapes and the getter unescapes, so the backing field always holds escaped
        /// text while this property reads as plain text.
        /// </summary>
        private string WorkspaceName
        {
            get { return EscapeXml.unEscapeIllegalXml(_strWorkspaceName); }
            set { _strWorkspaceName = EscapeXml.escapeIllegalXml(value); }
        }

        private string Type
        {
            get { return EscapeXml.unEscapeIllegalXml(_strType); }
            set { _strType = EscapeXml.escapeIllegalXml(value); }
        }

        public UpgradeWorkspacePipeMsg( string pAccountName, string pPassword, string pLocationID, string pWorkspaceName, string pType) : base( pAccountName, pPassword, pLocationID)
        {
			WorkspaceName = pWorkspaceName;
            Type = pType;

            Task = "UpgradeWorkspace";
        }

        public override string ToString()
        {
            string strReturnContents = base.ToString();

            StringBuilder strbldInsertContents = new StringBuilder();
            
            // The escaped fields are used here, so stored text such as &amp; stays escaped
            // in the XML, as in the other messages.
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strWorkspaceNameTag, _strWorkspaceName));
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strTypeTag, _strType));

            // The insertion point is one character past the end of the first match of _strBodyTag.
            // If the tag is absent, IndexOf returns -1, and the insert lands at position
            // _strBodyTag.Length.
            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());
            return strReturnContents;
        }
    }
}
