/*
 * Reads the shared header through the base class and forces Task to "DeleteLocalWorkspace". It
 * then scans the same XML with a forward-only reader for the workspace name in the body. ToString
 * writes that name back inside Body in its stored, escaped form.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class DeleteLocalWorkspacePipeMsg : BasePipeMsg
    {

        protected string workspaceNameElement = "";
        protected const string workspaceNameTag = "WorkspaceName";

        public string WorkspaceName
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(workspaceNameElement);
            }
            set
            {
                workspaceNameElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public DeleteLocalWorkspacePipeMsg(string xml)
            : base(xml)
        {
            this.Task = "DeleteLocalWorkspace";

            XmlTextReader objReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            objReader.XmlResolver = null;
            // Reading begins after the Body start tag; every WorkspaceName element from there to
            // the end sets the property, so the last one wins and a body without one leaves the
            // name empty.
            objReader.ReadToDescendant(BasePipeMsg._strBodyTag);
            while (objReader.Read())
            {
                if (objReader.Name == workspaceNameTag)
                {
                    WorkspaceName = objReader.ReadString();
                }
            }
        }

        public override string ToString()
        {
            string s = base.ToString();

            s = s.Insert(s.IndexOf(BasePipeMsg._strBodyTag) + BasePipeMsg._strBodyTag.Length + 1, "<WorkspaceName>" + workspaceNameElement + "</WorkspaceName>");

            return s;
        }
    }
}
