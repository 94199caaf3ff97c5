using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    /// <summary>
    /// Represents a response to the AddExistingAccountPipeMsg
    /// </summary>
    public class AddExistingAccountPipeMsgResponse : BasePipeMsgResponse
    {
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="code">Response code</param>
        /// <param name="description">Description of response</param>
        public AddExistingAccountPipeMsgResponse(int code, string description) : base(code, description)
        {
        }

        /// <summary>
        /// Constructs a new instance based on the XML provided
        /// </summary>
        /// <param name="xml">XML to base the instance on</param>
        public AddExistingAccountPipeMsgResponse(string xml)
            : base(xml)
        {
            // The body is kept on success and also for code 1206. For any other code Body stays
            // null.
            if (Success || Code == 1206)
            {
                XmlDocument oXmlDocument = new XmlDocument();
                // External entities and DTDs are not resolved for this second parse of the same
                // text.
                oXmlDocument.XmlResolver = null;
                oXmlDocument.LoadXml(xml);

                // The base constructor already parsed this XML successfully, so loading it again
                // here does not throw for malformed input.
                Body = oXmlDocument.SelectSingleNode(_strRootTag + "/" + _strBodyTag); // This stores the whole of the body of the response as evaluated this is important when the responses for more complex messages are stored and viewed at a later point
            }
        }

        // Tags
        protected const string workspacesTag = "Workspaces", workspaceTag = "Workspace", workspaceNameTag = "WorkspaceName", FileStateAndNoteTag = "Files";

        // Data elements
        protected string
            workspaceNameElement = "",
            userNameElement = "";

        // Only pulled in the event of an error with account add
        protected const string serverInfoTag = "ServerInfo", userNameTag = "Username";

        // For storage use
        protected XmlNode
            bodyNode,
            FileStateAndNoteNode;

        /// <summary>
        /// This is null unless the constructor took the success or 1206 branch, or a caller assigns
        /// it.
        /// </summary>
        public XmlNode Body
        {
            set { bodyNode = value; }
            get { return bodyNode; }
        }

        public override string ToString()
        {
            string rtn = base.ToString();

            int idx = rtn.IndexOf(_strBodyTag) + _strBodyTag.Length + 1;

            // When Body is set its InnerXml is inserted; otherwise the base text is returned. The stored
            // body markup is reinserted as is, without escaping.
            return Body == null ? rtn : rtn.Insert(idx, Body.InnerXml);
        }
    }
}
