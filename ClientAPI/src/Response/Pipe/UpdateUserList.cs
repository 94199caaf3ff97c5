/*
 * A pipe message whose body names one workspace; the WorkspaceName element must exist under Body,
 * or the constructor throws.
 */
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    public class UpdateUserList : PipeMessage
    {
        private const string workspaceNameTag = "WorkspaceName";

        public string WorkspaceName { get; private set; }

        public UpdateUserList(XmlNode pipeMsg) : base(pipeMsg)
        {
            WorkspaceName = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceNameTag).InnerText;
        }

    }
}
