/*
 * Reads an UpdateUserList pipe message from XML, keeping the workspace name in escaped form and
 * the whole Body node, and ToString rebuilds the message by splicing that stored body's inner
 * markup into the base class's output.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    /// <summary>
    /// Keeps the whole body so ToString can send the user list back unchanged.
    /// </summary>
    public class UpdateUserListPipeMsg : BasePipeMsg
    {
        protected const string workspaceNameTag = "WorkspaceName";

        protected XmlNode bodyNode;
        protected XmlNode usersNode;

        protected string workspaceNameElement = "";

        public string WorkspaceName
        {
            get { return unEscapeIllegalXml(workspaceNameElement); }
            set { workspaceNameElement = escapeIllegalXml(value); }
        }
        private XmlNode Body
        {
            get { return bodyNode; }
            set { bodyNode = value; }
        }

        public UpdateUserListPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "UpdateUserList";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            // A missing WorkspaceName node makes SelectSingleNode return null, so this line throws
            // and the message is not built.
            this.WorkspaceName = xmlDoc.SelectSingleNode("/PipeMsg/Body/WorkspaceName").InnerText;
            this.Body = xmlDoc.SelectSingleNode("/PipeMsg/Body");
        }

        public override string ToString()
        {
            // The body markup goes in one character past the end of the first match of _strBodyTag
            // in the base text.
            string xml = base.ToString();
            // InnerXml keeps the child markup.
            string newXml = xml.Insert(xml.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, Body.InnerXml);
            return newXml;
        }
    }
}
