/*
 * Reads a remove-notification pipe message, which carries only Name, WorkspaceName and StorageNode
 * under /PipeMsg/Body. The constructor passes the xml to the base class, sets Task, and loads the
 * document with XmlResolver set to null. Each property stores escaped text and returns it
 * unescaped. If any of the three elements is absent, reading InnerText on a null node throws.
 */
using System;

using System.Xml;
using Utilities;


namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class RemoveNotificationPipeMsg : BasePipeMsg
    {

        protected string nameElement = "";
        protected string workspaceElement = "";
        protected string storagenodeElement = "";

        protected const String nameTag = "Name";
        protected const String workspaceNameTag = "WorkspaceName";
        protected const String storagenodeTag = "StorageNode";
        
        public RemoveNotificationPipeMsg(String xml) : base(xml)
        {
            Task = "RemoveNotification";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.LoadXml(xml);
            // These three values, Name, WorkspaceName and StorageNode, are the same ones
            // NotificationFactory matches on when it looks up a cached notification.
            Name = doc.SelectSingleNode("/PipeMsg/Body/"+nameTag).InnerText;
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }

        public String Name
        {
            get { return EscapeXml.unEscapeIllegalXml(nameElement); }
            set { nameElement = EscapeXml.escapeIllegalXml(value);  }
        }


        public String WorkspaceName
        {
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
