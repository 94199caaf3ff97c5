/*
 * Parses an incoming remove-notification pipe message that names the notification, its workspace
 * and its storage node. Each value is kept XML-escaped in its field and unescaped on read. Unlike
 * the other notification messages, it has no type field.
 */
using System.Xml;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class RemoveNotificationPipeMsg : BasePipeMsg
    {
        protected const string nameTag = "Name";
        protected const string workspaceNameTag = "WorkspaceName";
        protected const string storagenodeTag = "StorageNode";

        protected string nameElement="";
        protected string workspaceElement="";
        protected string storagenodeElement="";

        public string Name
        {
            get { return EscapeXml.unEscapeIllegalXml(nameElement); }
            set { nameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public string WorkspaceName
        {
            get { return EscapeXml.unEscapeIllegalXml(workspaceElement); }
            set { workspaceElement = EscapeXml.escapeIllegalXml(value); }
        }

        public string StorageNode
        {
            get { return EscapeXml.unEscapeIllegalXml(storagenodeElement); }
            set { storagenodeElement = EscapeXml.escapeIllegalXml(value); }
        }

        public RemoveNotificationPipeMsg(string xml) : base(xml)
        {
            // Task is set after the base constructor has already run with the same xml.
            Task = "RemoveNotification";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // All three elements under /PipeMsg/Body are required, because a missing one makes
            // InnerText throw on a null node.
            Name = doc.SelectSingleNode("/PipeMsg/Body/" + nameTag).InnerText;
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }
    }
}
