/*
 * Received DeleteLocalWorkspace message whose body carries a WorkspaceName; ToString puts that
 * name back into the Body.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class DeleteLocalWorkspacePipeMsg : BasePipeMsg
    {
        protected const string workspaceNameTag = "WorkspaceName";

        public string WorkspaceName
        {
            get { return unEscapeIllegalXml(workspaceNameElement); }
            set { workspaceNameElement = escapeIllegalXml(value); }
        }

        protected string workspaceNameElement = "";

        public DeleteLocalWorkspacePipeMsg(String xml)
            : base(xml)
        {
            this.Task = "DeleteLocalWorkspace";

            // The reader starts over on the whole message text. With XmlResolver set to null,
            // external references are not resolved.
            XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
            reader.XmlResolver = null;

            reader.ReadToDescendant(_strBodyTag);

            // Reads every node after Body opens. Each element named WorkspaceName overwrites the
            // value, so the last one wins.
            while (reader.Read())
            {
                if (reader.Name == workspaceNameTag)
                {
                    this.WorkspaceName = reader.ReadString();
                }
            }
        }

        public override string ToString()
        {
            string xml = base.ToString();
            // In the base output, IndexOf finds "Body" one character after '<', and adding its
            // length plus 1 skips '>'. Example: '<' at 100 puts the insertion at 106, between
            // <Body> and </Body>.
            string newXml = xml.Insert(xml.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, "<WorkspaceName>" + workspaceNameElement + "</WorkspaceName>");
            return newXml;
        }
    }
}
