/*
 * Parses an incoming edit-notification pipe message, reading name, type, workspace and storage
 * node from /PipeMsg/Body. The properties store values XML-escaped and unescape them on read.
 * Unlike the create message, it carries no path or account.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class EditNotificationPipeMsg : BasePipeMsg
    {
        protected const string notificationNameTag = "Name";
        protected const string typeTag = "Type";
        protected const string workspaceNameTag = "WorkspaceName";
        protected const string storagenodeTag = "StorageNode";

        protected string notificationNameElement="";
        protected string typeElement="";
        protected string workspaceElement="";
        protected string storagenodeElement="";

        public string Name
        {
            get { return EscapeXml.unEscapeIllegalXml(notificationNameElement); }
            set { notificationNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public NotificationType Type
        {
            get { return (NotificationType)Enum.Parse(typeof(NotificationType), EscapeXml.unEscapeIllegalXml(typeElement)); }
            set { typeElement = EscapeXml.escapeIllegalXml(value.ToString()); }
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

        public EditNotificationPipeMsg(string xml) : base(xml)
        {
            Task = "EditNotification";

            XmlDocument doc = new XmlDocument();
            // A null XmlResolver keeps LoadXml from resolving external resources named in the
            // message.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // All four elements must exist; a missing one leaves SelectSingleNode returning null,
            // and InnerText throws NullReferenceException.
            Name = doc.SelectSingleNode("/PipeMsg/Body/" + notificationNameTag).InnerText;
            // An unknown type name makes Enum.Parse throw ArgumentException before WorkspaceName
            // and StorageNode are read.
            Type = (NotificationType)Enum.Parse(typeof(NotificationType), doc.SelectSingleNode("/PipeMsg/Body/" + typeTag).InnerText);
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }
    }
}
