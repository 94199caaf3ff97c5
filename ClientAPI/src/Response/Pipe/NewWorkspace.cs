/*
 * A pipe message whose body nests a Workspace element holding a name and a label. The constructor
 * keeps the body node and reads both texts from Body/Workspace. ToString copies that same body
 * back, so the output keeps the nested layout that the constructor reads.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    /// <summary>
    /// Creates a local workspace
    /// </summary>
    public class NewWorkspace : PipeMessage
    {
        private XmlNode body;
        private const string workspaceTag = "Workspace";
        private const string workspaceNameTag = "WorkspaceName";
        private const string workspaceLabelTag = "Label";

        public string WorkspaceName { get; private set; }

        public string WorkspaceLabel { get; private set; }

        public NewWorkspace(XmlNode pipeMsg) : base(pipeMsg)
        {
            this.pipeMsg = pipeMsg;
            body = pipeMsg.SelectSingleNode(BodyTag);
            // Both nodes must exist; a missing one throws a NullReferenceException out of the
            // constructor.
            WorkspaceName = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceTag + "/" + workspaceNameTag).InnerText;
            WorkspaceLabel = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceTag + "/" + workspaceLabelTag).InnerText;
        }

        public override string ToString()
        {
            string message = base.ToString();
            // Inserts the body's InnerXml, which keeps the nested element tags.
            return message.Insert(message.IndexOf(BodyTag) + BodyTag.Length + 1, body.InnerXml);
        }
    }
}
