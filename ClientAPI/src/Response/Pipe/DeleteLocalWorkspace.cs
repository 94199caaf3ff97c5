/*
 * A pipe message that adds one field, the text of the body's WorkspaceName element, and writes
 * that field back into the body when converted to a string.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    /// <summary>
    /// Deletes a local workspace
    /// </summary>
    public class DeleteLocalWorkspace : PipeMessage
    {
        XmlNode body;
        private const string workspaceNameTag = "WorkspaceName";

        public string WorkspaceName { get; private set; }

        public DeleteLocalWorkspace(XmlNode pipeMsg) : base(pipeMsg)
        {
            body = pipeMsg.SelectSingleNode(BodyTag);
            WorkspaceName = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceNameTag).InnerText;
        }

        public override string ToString()
        {
            string message = base.ToString();
            // The insertion point is just past "<Body>": IndexOf finds the B, then 4 is added for
            // the tag name and 1 for the closing bracket. This relies on the first "Body" in the
            // text being that tag.
            return message.Insert(message.IndexOf(BodyTag) + BodyTag.Length + 1, "<" + workspaceNameTag + ">" + WorkspaceName + "</" + workspaceNameTag + ">");
        }
    }
}
