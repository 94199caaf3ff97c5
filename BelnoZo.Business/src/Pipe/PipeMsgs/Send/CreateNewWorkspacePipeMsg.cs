/*
 * Builds the pipe message that asks for one new workspace under an existing account, identified by
 * account name, password and location ID. The label and type are stored XML-escaped by their
 * property setters, and ToString inserts a NewWorkspace element holding Label and Type into the
 * base message's body.
 */
using System;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class CreateNewWorkspacePipeMsg : BasePipeMsg
    {
        protected const string _strWorkspaceLabelTag    = "Label";
        protected const string _strTypeTag              = "Type";
        protected const string _strNewWorkspaceTag      = "NewWorkspace";

		/// <summary>
		/// Protected fields holding already-escaped text; a derived class assigning them directly
		/// skips the escaping done by the private setters.
		/// </summary>
		protected string _strWorkspaceLabelElement = "";
		protected string _strTypeElement           = "";

        private string Label
        {
            get { return EscapeXml.unEscapeIllegalXml(_strWorkspaceLabelElement); }
            set { _strWorkspaceLabelElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string Type
        {
            get { return EscapeXml.unEscapeIllegalXml(_strTypeElement); }
            set { _strTypeElement = EscapeXml.escapeIllegalXml(value); }
        }

        public CreateNewWorkspacePipeMsg( string pAccountName, string pPassword, string pLocationID, string pLabel, string pType) : base( pAccountName, pPassword, pLocationID)
        {
			Label = pLabel;
            Type = pType;

            Task = "CreateNewWorkspace";
        }

        public override string ToString()
        {
            string strReturnContents = base.ToString();
            StringBuilder strbldInsertContents = new StringBuilder();

            // Each piece is followed by Environment.NewLine, so the inserted block spans four
            // lines: opening tag, Label, Type and closing tag.
            strbldInsertContents.Append(string.Format("<{0}>", _strNewWorkspaceTag));
            strbldInsertContents.Append(Environment.NewLine);

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strWorkspaceLabelTag, _strWorkspaceLabelElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strTypeTag, _strTypeElement));
            strbldInsertContents.Append(Environment.NewLine);

            strbldInsertContents.Append(string.Format("</{0}>", _strNewWorkspaceTag));
            strbldInsertContents.Append(Environment.NewLine);

            // The insertion point is the first occurrence of _strBodyTag, advanced by its length
            // plus one character.
            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());
            return strReturnContents;
        }
    }
}
