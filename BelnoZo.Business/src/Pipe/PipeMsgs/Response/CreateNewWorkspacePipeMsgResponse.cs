using System;
using System.Xml;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    /// <summary>
    /// Represents a response to the CreateNewWorkspacePipeMsg operation
    /// </summary>
    public class CreateNewWorkspacePipeMsgResponse : BasePipeMsgResponse
    {
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="code">Response code</param>
        /// <param name="description">Description of response</param>
        public CreateNewWorkspacePipeMsgResponse(int code, string description)
            : base(code, description)
        {
        }

        /// <summary>
        /// Constructs a new instance based on the XML provided
        /// </summary>
        /// <param name="xml">XML to base the instance on</param>
        public CreateNewWorkspacePipeMsgResponse(string xml) : base(xml)
        {
            // The workspace fields are read only on success. A failed response leaves Body null
            // and both names empty.
            if (Success)
            {
                XmlDocument oXmlDocument = new XmlDocument();
                // External resolution is disabled for this reload of the response text.
                oXmlDocument.XmlResolver = null;
                oXmlDocument.LoadXml(xml);

                // The whole body node is kept so that ToString can reproduce the body exactly as
                // received.
                Body = oXmlDocument.SelectSingleNode(_strRootTag + "/" + _strBodyTag); // This stores the whole of the body of the response as evaluated this is important when the responses for more complex messages are stored and viewed at a later point

                // This lookup requires Body/Workspace/Label to exist on success. If it does not,
                // SelectSingleNode returns null and InnerText throws.
                WorkspaceLabel = oXmlDocument.SelectSingleNode(_strRootTag + "/" + _strBodyTag + "/" + workspaceTag + "/" + workspaceLabelTag).InnerText;
                // This lookup also requires Body/Workspace/WorkspaceName on success, under the
                // same Workspace element as Label.
                WorkspaceName = oXmlDocument.SelectSingleNode(_strRootTag + "/" + _strBodyTag + "/" + workspaceTag + "/" + workspaceNameTag).InnerText;
            }
        }

        // Tags
        protected const string
            workspaceTag = "Workspace",
            workspaceLabelTag = "Label",
            workspaceNameTag = "WorkspaceName";

        // Data elements
        protected string
            workspaceLabelElement = "",
            workspaceNameElement = "";

        // For storage use
        protected XmlNode bodyNode;

        /// <summary>
        /// This is set only in the success branch or by a caller.
        /// </summary>
        public XmlNode Body
        {
            set { bodyNode = value; }
            get { return bodyNode; }
        }

        public string WorkspaceLabel
        {
            set
            {
                // Values read from InnerText are unescaped, and they are escaped again here for
                // storage.
                workspaceLabelElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(workspaceLabelElement); }
        }

        public string WorkspaceName
        {
            set
            {
                workspaceNameElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(workspaceNameElement); }
        }

        public override string ToString()
        {
            string rtn = base.ToString();

            int idx = rtn.IndexOf(_strBodyTag) + _strBodyTag.Length + 1;

            // When Body is set, the body markup is inserted verbatim, so
            // WorkspaceLabel and WorkspaceName are not written separately.
            return Body == null ? rtn : rtn.Insert(idx, Body.InnerXml);
        }
    }
}
