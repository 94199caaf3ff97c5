/*
 * Received NewWorkspace message that keeps its Body and Workspace nodes and copies the Workspace's
 * WorkspaceName and Label as plain InnerText, without the escape helpers the other messages use.
 * ToString writes the received body markup back into the new Body.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class NewWorkspacePipeMsg : BasePipeMsg
    {
        protected XmlNode bodyNode;
        protected XmlNode workspaceNode;

        public XmlNode Body
        {
            get { return bodyNode; }
            set { bodyNode = value; }
        }

        public XmlNode Workspace
        {
            get { return workspaceNode; }
            set { workspaceNode = value; }
        }

        /// <summary>
        /// Changing this or WorkspaceLabel does not change the ToString output, which is built from
        /// Body alone.
        /// </summary>
        public string WorkspaceName
        {
            get { return workspaceNameElement; }
            set { workspaceNameElement = value; }
        }

        public string WorkspaceLabel
        {
            get { return workspaceLabelElement; }
            set { workspaceLabelElement = value; }
        }

        protected string workspaceNameElement = "";
        protected string workspaceLabelElement = "";

        public NewWorkspacePipeMsg(String xml)
            : base(xml)
        {
            this.Task = "NewWorkspace";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            this.Body = xmlDoc.SelectSingleNode("/PipeMsg/Body");
            this.Workspace = xmlDoc.SelectSingleNode("/PipeMsg/Body/Workspace");
            // Body and Workspace are stored as found. Without Workspace/WorkspaceName or
            // Workspace/Label, the InnerText call throws NullReferenceException.
            this.WorkspaceName = xmlDoc.SelectSingleNode("/PipeMsg/Body/Workspace/WorkspaceName").InnerText;
            this.WorkspaceLabel = xmlDoc.SelectSingleNode("/PipeMsg/Body/Workspace/Label").InnerText;
        }

        public override string ToString()
        {
            string xml = base.ToString();
            // This inserts the body's markup, so the tags inside Body are kept
            // when written back out.
            string newXml = xml.Insert(xml.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, Body.InnerXml);
            return newXml;
        }
    }
}
