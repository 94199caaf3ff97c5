/*
 * Carries a workspace-update message. The constructor reads five body fields out of the XML text,
 * and ToString writes them back into the body of the base message's XML. Each property keeps its
 * value XML-escaped in a protected field and unescapes it on read, so ToString can splice the
 * fields straight into markup while callers see plain text. Parsing uses a forward-only reader
 * that jumps to the Body element and matches element names from there.
 */
using System;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    /// <summary>
    /// Pipe message to indicate a workspace has been updated
    /// </summary>
    public class UpdateWorkspacePipeMsg : BasePipeMsg
    {
        // Tags
        protected const string
            workspaceNameTag = "WorkspaceName",
            labelTag = "Label",
            storageApiUrlTag = "StorageApiUrl",
            typeTag = "Type",
            onlyAllowTeamMembersTag = "OnlyAllowTeamMembers";

        // Data elements
        protected string
            workspaceNameElement = string.Empty,
            labelElement = string.Empty,
            storageApiUrlElement = string.Empty,
            typeElement = string.Empty,
            onlyAllowTeamMembersElement = string.Empty;

        /// <summary>
        /// The value is stored escaped and the getter unescapes it, so a value that is set and then
        /// read comes back as it was given; the other four properties work the same way.
        /// </summary>
        public string WorkspaceName
        {
            set
            {
                workspaceNameElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(workspaceNameElement); }
        }

        public string Label
        {
            set
            {
                labelElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(labelElement); }
        }

        public string StorageApiUrl
        {
            set
            {
                storageApiUrlElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(storageApiUrlElement); }
        }

        public string Type
        {
            set
            {
                typeElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(typeElement); }
        }

        public string OnlyAllowTeamMembers
        {
            set
            {
                onlyAllowTeamMembersElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(onlyAllowTeamMembersElement); }
        }
        
        /// <summary>
        /// Constructs a new instance of the UpdateWorkspacePipeMsg from the provided XML
        /// </summary>
        /// <param name="xml"></param>
        public UpdateWorkspacePipeMsg(string xml)
            : base(xml)
        {
            // This is assigned after base(xml) has run, so it replaces any Task value the base
            // constructor may have set.
            Task = "UpdateWorkspace";

            System.Xml.XmlTextReader oXmlReader = new System.Xml.XmlTextReader(xml, System.Xml.XmlNodeType.Document, null);
            // With a null resolver, the reader fetches no external DTD or entity while it parses.
            oXmlReader.XmlResolver = null;
            // This skips the header. The loop below then keeps reading past Body to the end of the
            // document, so a matching element name anywhere after Body is taken.
            oXmlReader.ReadToDescendant(_strBodyTag);

            while (oXmlReader.Read())
            {
               if (oXmlReader.Name == labelTag)
               {
                  // ReadString returns the element's text with entities decoded and leaves the
                  // reader on the end tag, which the next Read steps past. The setter then escapes
                  // the text again for storage.
                  Label = oXmlReader.ReadString();
               }
               else if (oXmlReader.Name == workspaceNameTag)
               {
                  WorkspaceName = oXmlReader.ReadString();
               }
               else if (oXmlReader.Name == typeTag)
               {
                  Type = oXmlReader.ReadString();
               }
               else if (oXmlReader.Name == storageApiUrlTag)
               {
                  StorageApiUrl = oXmlReader.ReadString();
               }
               else if (oXmlReader.Name == onlyAllowTeamMembersTag)
               {
                  OnlyAllowTeamMembers = oXmlReader.ReadString();
               }
            }
        }

        public override string ToString()
        {
            string str = base.ToString();

            // IndexOf finds the B of the first "Body"; adding 4 for the name and 1 for '>' gives
            // the position just after "<Body>". For example, if "<Body>" starts at 50, B is at 51
            // and idx is 56.
            int idx = str.IndexOf(_strBodyTag) + _strBodyTag.Length + 1; // Work out index of where we will start adding our information

            // The already-escaped fields are written in a fixed order, which the constructor does
            // not rely on. An unset field still produces an empty element.
            str = str.Insert(idx, "<Label>" + labelElement + "</Label>" +
                                 "<WorkspaceName>" + workspaceNameElement + "</WorkspaceName>" +
                                 "<Type>" + typeElement + "</Type>" +
                                 "<OnlyAllowTeamMembers>" + onlyAllowTeamMembersElement + "</OnlyAllowTeamMembers>" +
                                 "<StorageApiUrl>" + storageApiUrlElement + "</StorageApiUrl>");
            return str;
        }
    }
}
