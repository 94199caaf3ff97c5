/*
 * Reads the body of a create-notification pipe message and exposes its six values as properties.
 * The constructor hands the raw xml to the base class, sets Task, and loads the xml with
 * XmlResolver set to null so no external resources are fetched. It then reads each value from the
 * inner text of a child element of /PipeMsg/Body. Every setter stores an escaped copy in a
 * protected backing field, and every getter unescapes it, so the fields always hold escaped text.
 * If an element is missing, SelectSingleNode returns null and reading InnerText throws. A Type
 * text that is not a NotificationType makes Enum.Parse throw.
 */
using System;


using System.Xml;
using Utilities;


namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class CreateNotificationPipeMsg : BasePipeMsg
    {

        /// <summary>
        /// Backing fields hold the escaped form written by the property setters. Read them through
        /// the properties to get plain text.
        /// </summary>
        protected string nameElement = "";
        protected string typeElement = "" ;
        protected string pathElement = "";
        protected string accountNameElement = "";
        protected string workspaceNameElement = "";
        protected string storagenodeElement = "";

        /// <summary>
        /// Each tag is appended to "/PipeMsg/Body/" to form an XPath; nameTag, for example, gives
        /// "/PipeMsg/Body/Name".
        /// </summary>
        protected const String nameTag = "Name";
        protected const String typeTag = "Type";
        protected const String pathTag = "Path";
        protected const String accountNameTag = "AccountName";
        protected const String workspaceNameTag = "WorkspaceName";
        protected const String storagenodeTag = "StorageNode";
        
        public CreateNotificationPipeMsg(String xml) : base(xml)
        {
            Task = "CreateNotification";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.LoadXml(xml);
            Name = doc.SelectSingleNode("/PipeMsg/Body/"+nameTag).InnerText;
            // Enum.Parse is case-sensitive here and also accepts numeric text, so "Daily" and "1"
            // both give Daily.
            Type = (NotificationType)Enum.Parse(typeof(NotificationType), doc.SelectSingleNode("/PipeMsg/Body/" + typeTag).InnerText);
            Path = doc.SelectSingleNode("/PipeMsg/Body/" + pathTag).InnerText;
            AccountName = doc.SelectSingleNode("/PipeMsg/Body/" + accountNameTag).InnerText;
            WorkspaceName = doc.SelectSingleNode("/PipeMsg/Body/" + workspaceNameTag).InnerText;
            StorageNode = doc.SelectSingleNode("/PipeMsg/Body/" + storagenodeTag).InnerText;
        }

        public String Name
        {
            get { return EscapeXml.unEscapeIllegalXml(nameElement); }
            set { nameElement = EscapeXml.escapeIllegalXml(value);  }
        }

        public NotificationType Type
        {
            // The enum is stored as escaped text, so every read parses it again.
            get { return (NotificationType)Enum.Parse(typeof(NotificationType),  EscapeXml.unEscapeIllegalXml(typeElement)); }
            set { typeElement = EscapeXml.escapeIllegalXml(value.ToString()); }
        }

        public String Path
        {
            get { return EscapeXml.unEscapeIllegalXml(pathElement); }
            set { pathElement = EscapeXml.escapeIllegalXml(value); }
        }

        public String AccountName
        {
            get { return EscapeXml.unEscapeIllegalXml(accountNameElement); }
            set { accountNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public String WorkspaceName
        {
            get { return EscapeXml.unEscapeIllegalXml(workspaceNameElement); }
            set { workspaceNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        public String StorageNode
        {
            get { return EscapeXml.unEscapeIllegalXml(storagenodeElement); }
            set { storagenodeElement = EscapeXml.escapeIllegalXml(value); }
        }

        
    }
}
