/*
 * Parses the header, sets Task to "NewWorkspace", and keeps the Body and Workspace nodes of its
 * own parsed copy of the XML so callers can read the full workspace description. The name and
 * label are copied from Workspace/WorkspaceName and Workspace/Label as plain InnerText, with no
 * escaping step. ToString writes the kept Body's inner XML back unchanged.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class NewWorkspacePipeMsg : BasePipeMsg
    {
        /// <summary>
        /// Belongs to the XmlDocument created in the constructor; replacing it through the setter
        /// changes what ToString emits.
        /// </summary>
        protected XmlNode bodyNode;

        public XmlNode Body
        {
            get
            {
                return bodyNode;
            }
            set
            {
                bodyNode = value;
            }
        }
        protected XmlNode workspaceNode;
        public XmlNode Workspace
        {
            get
            {
                return workspaceNode;
            }
            set
            {
                workspaceNode = value;
            }
        }
        protected string workspaceNameElement = "";
        public string WorkspaceName
        {
            get
            {
                return workspaceNameElement;
            }
            set
            {
                workspaceNameElement = value;
            }
        }
        protected string workspaceLabelElement = "";
        public string WorkspaceLabel
        {
            get
            {
                return workspaceLabelElement;
            }
            set
            {
                workspaceLabelElement = value;
            }
        }

        public NewWorkspacePipeMsg(string xml)
            : base(xml)
        {
            this.Task = "NewWorkspace";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            objXmlDoc.LoadXml(xml);

            this.Body = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body");
            this.Workspace = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/Workspace");
            // Body and Workspace may be null without error, but a missing WorkspaceName or Label
            // element throws here and the constructor fails.
            WorkspaceName = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/Workspace/WorkspaceName").InnerText;
            WorkspaceLabel = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/Workspace/Label").InnerText;
        }

        /// <summary>
        /// If Body is null, reading its InnerXml throws.
        /// </summary>
        public override string ToString()
        {
            string s = base.ToString();

            // Inserts the Body's inner XML, so the child elements are written back as received.
            s = s.Insert(s.IndexOf(BasePipeMsg._strBodyTag) + BasePipeMsg._strBodyTag.Length + 1, Body.InnerXml);

            return s;
        }
    }
}
