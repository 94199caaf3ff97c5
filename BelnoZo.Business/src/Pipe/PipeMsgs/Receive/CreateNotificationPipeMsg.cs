/*
 * Parses an incoming pipe message whose XML body carries a notification's name, type, path,
 * account, workspace and storage node, and exposes these as properties. Each property keeps its
 * value XML-escaped through EscapeXml and unescapes it on read, so the constructor's assignments
 * are escaped the same way as any later set. Type is held as its enum name in text and parsed back
 * into NotificationType on every read.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class CreateNotificationPipeMsg : BasePipeMsg
    {
        protected const string nameTag = "Name";
        protected const string typeTag = "Type";
        protected const string pathTag = "Path";
        protected const string accountNameTag = "AccountName";
        protected const string workspaceNameTag = "WorkspaceName";
        protected const string storagenodeTag = "StorageNode";

        protected string nameElement = "";
        protected string typeElement = "";
        protected string pathElement = "";
        protected string accountNameElement = "";
        protected string workspaceNameElement = "";
        protected string storagenodeElement = "";

        public string Name
        {
            get { return EscapeXml.unEscapeIllegalXml(nameElement); }
            set { nameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public NotificationType Type
        {
            // Enum.Parse throws ArgumentException when the stored text is not a NotificationType
            // member name.
            get { return (NotificationType)Enum.Parse(typeof(NotificationType), EscapeXml.unEscapeIllegalXml(typeElement)); }
            set { typeElement = EscapeXml.escapeIllegalXml(value.ToString()); }
        }

        public string Path
        {
            get { return EscapeXml.unEscapeIllegalXml(pathElement); }
            set { pathElement = EscapeXml.escapeIllegalXml(value); }
        }

        public string AccountName
        {
            get { return EscapeXml.unEscapeIllegalXml(accountNameElement); }
            set { accountNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public string WorkspaceName
        {
            get { return EscapeXml.unEscapeIllegalXml(workspaceNameElement); }
            set { workspaceNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public string StorageNode
        {
            get { return EscapeXml.unEscapeIllegalXml(storagenodeElement); }
            set { storagenodeElement = EscapeXml.escapeIllegalXml(value); }
        }

        public CreateNotificationPipeMsg(string xml) : base(xml)
        {
            Task = "CreateNotification";

            XmlDocument doc = new XmlDocument();
            // With a null XmlResolver, LoadXml resolves no external DTDs or entities that the
            // message refers to.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // Each value is read from /PipeMsg/Body. If an element is missing, SelectSingleNode
            // returns null and the InnerText access throws, so all six elements are required.
            Name = doc.SelectSingleNode("/PipeMsg/Body/" + nameTag).InnerText;
            // An unknown type name fails here, after Name is already set. The setter then stores
            // the parsed value again through ToString.
            Type = (NotificationType)Enum.Parse(typeof(NotificationType), doc.SelectSingleNode("/PipeMsg/Body/" + typeTag).InnerText);
            Path = doc.SelectSingleNode("/PipeMsg/Body/" + pathTag).InnerText;
            AccountName = doc.SelectSingleNode("/PipeMsg/Body/" + accountNameTag).InnerText;
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }

    }
}
