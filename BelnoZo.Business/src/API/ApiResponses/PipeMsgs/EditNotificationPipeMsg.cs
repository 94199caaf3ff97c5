/*
 * Reads an edit-notification pipe message, taking Name, Type, WorkspaceName and StorageNode from
 * /PipeMsg/Body. It has no Path or AccountName. As with the other pipe messages, the constructor
 * passes the xml to the base class, sets Task, and loads the document with external resolution
 * disabled. Each property keeps escaped text in a backing field and unescapes it on read. A
 * missing element or an unknown Type text throws from the constructor.
 */
using System;


using System.Xml;
using Utilities;


namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class EditNotificationPipeMsg : BasePipeMsg
    {

        protected string notificationNameElement = "";
        protected string typeElement = "" ;
        protected string workspaceElement = "";
        protected string storagenodeElement = "";

        /// <summary>
        /// The Name property is read from the element called "Name", even though the constant and
        /// its field are named notificationName.
        /// </summary>
        protected const String notificationNameTag = "Name";
        protected const String typeTag = "Type";
        protected const String workspaceNameTag = "WorkspaceName";
        protected const String storagenodeTag = "StorageNode";
        
        public EditNotificationPipeMsg(String xml) : base(xml)
        {
            Task = "EditNotification";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.LoadXml(xml);
            Name = doc.SelectSingleNode("/PipeMsg/Body/" + notificationNameTag).InnerText;
            // The Type text is parsed into the enum here. The setter then turns it back into an
            // escaped string, and the getter parses it again on every read.
            Type = (NotificationType)Enum.Parse(typeof(NotificationType), doc.SelectSingleNode("/PipeMsg/Body/" + typeTag).InnerText);
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }

        public String Name
        {
            get { return EscapeXml.unEscapeIllegalXml(notificationNameElement); }
            set { notificationNameElement = EscapeXml.escapeIllegalXml(value);  }
        }

        public NotificationType Type
        {
            get { return (NotificationType)Enum.Parse(typeof(NotificationType),  EscapeXml.unEscapeIllegalXml(typeElement)); }
            set { typeElement = EscapeXml.escapeIllegalXml(value.ToString()); }
        }

        public String WorkspaceName
        {
            // WorkspaceName is backed by workspaceElement, not by a field named
            // workspaceNameElement.
            get { return EscapeXml.unEscapeIllegalXml(workspaceElement); }
            set { workspaceElement = EscapeXml.escapeIllegalXml(value); }
        }

        public String StorageNode
        {
            get { return EscapeXml.unEscapeIllegalXml(storagenodeElement); }
            set { storagenodeElement = EscapeXml.escapeIllegalXml(value); }
        }

        
    }
}
