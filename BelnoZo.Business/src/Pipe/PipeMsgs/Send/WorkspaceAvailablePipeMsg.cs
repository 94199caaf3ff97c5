/*
 * Builds the pipe message that announces a workspace by its label without account credentials. The
 * label setter stores XML-escaped text, and ToString inserts a single Label element into the base
 * body after the body tag.
 */
using System;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class WorkspaceAvailablePipeMsg : BasePipeMsg
    {
        protected const string _strWorkspaceLabelTag    = "Label";

		/// <summary>
		/// Holds escaped text; being protected, a subclass writing it directly bypasses the
		/// escaping in the private setter.
		/// </summary>
		protected string _strWorkspaceLabel = "";

        private string WorkspaceLabel
        {
            get { return EscapeXml.unEscapeIllegalXml(_strWorkspaceLabel); }
            set { _strWorkspaceLabel = EscapeXml.escapeIllegalXml(value); }
        }

        public WorkspaceAvailablePipeMsg(string pLocationID, string pWorkspaceLabel) : base("", "", pLocationID)
        {
            WorkspaceLabel = pWorkspaceLabel;
            Task = "WorkspaceAvailable";
        }

        public override string ToString()
        {
            string strReturnContents = base.ToString();

            StringBuilder strbldInsertContents = new StringBuilder();

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strWorkspaceLabelTag, _strWorkspaceLabel));

            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());
            return strReturnContents;
        }
    }
}
