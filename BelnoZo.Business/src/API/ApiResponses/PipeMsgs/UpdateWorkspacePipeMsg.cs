/*
 * Received UpdateWorkspace message carrying the workspace's name, label, storage API URL and
 * team-members flag, all as strings. The constructor streams the body with XmlTextReader and
 * stores matching elements through the escaping setters. ToString writes all four back into the
 * Body, empty ones included.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class UpdateWorkspacePipeMsg : BasePipeMsg
    {
        protected const string workspaceNameTag = "WorkspaceName";
        protected const string labelTag = "Label";
        protected const string storageApiUrlTag = "StorageApiUrl";
        protected const string onlyAllowTeamMembersTag = "OnlyAllowTeamMembers";

        public string WorkspaceName
        {
            get { return unEscapeIllegalXml(workspaceNameElement); }
            set { workspaceNameElement = escapeIllegalXml(value); }
        }

        public string Label
        {
            get { return unEscapeIllegalXml(labelElement); }
            set { labelElement = escapeIllegalXml(value); }
        }

        public string StorageApiUrl
        {
            get { return unEscapeIllegalXml(storageApiUrlElement); }
            set { storageApiUrlElement = escapeIllegalXml(value); }
        }

        /// <summary>
        /// Kept as raw text; nothing here parses it into a bool.
        /// </summary>
        public string OnlyAllowTeamMembers
        {
            get { return unEscapeIllegalXml(onlyAllowTeamMembersElement); }
            set { onlyAllowTeamMembersElement = escapeIllegalXml(value); }
        }

        /// <summary>
        /// Because of the empty defaults, a field missing from the input still produces an empty
        /// element in ToString.
        /// </summary>
        protected string workspaceNameElement = string.Empty;
        protected string labelElement = string.Empty;
        protected string storageApiUrlElement = string.Empty;
        protected string onlyAllowTeamMembersElement = string.Empty;

        public UpdateWorkspacePipeMsg(String xml)
            : base(xml)
        {
            this.Task = "UpdateWorkspace";

            XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
            reader.XmlResolver = null;

            reader.ReadToDescendant(_strBodyTag);

            // Every node after Body opens is checked by name, nested ones included; the last
            // matching element of each name wins.
            while (reader.Read())
            {
                if (reader.Name == labelTag)
                {
                    this.Label = reader.ReadString();
                }
                else if (reader.Name == workspaceNameTag)
                {
                    this.WorkspaceName = reader.ReadString();
                }
                else if (reader.Name == storageApiUrlTag)
                {
                    this.StorageApiUrl = reader.ReadString();
                }
                else if (reader.Name == onlyAllowTeamMembersTag)
                {
                    this.OnlyAllowTeamMembers = reader.ReadString();
                }
            }
        }

        public override string ToString()
        {
            string xml = base.ToString();
            // The write order (Label, WorkspaceName, OnlyAllowTeamMembers, StorageApiUrl) differs
            // from the read order, which does not matter because reading matches by name. The
            // offset skips "Body" and the '>' that follows it in base.ToString's empty
            // <Body></Body>.
            string newXml = xml.Insert(xml.IndexOf(_strBodyTag) + _strBodyTag.Length + 1,
                "<Label>" + labelElement + "</Label>" +
                "<WorkspaceName>" + workspaceNameElement + "</WorkspaceName>" +
                "<OnlyAllowTeamMembers>" + onlyAllowTeamMembersElement + "</OnlyAllowTeamMembers>" +
                "<StorageApiUrl>" + storageApiUrlElement + "</StorageApiUrl>"); ;
            return newXml;
        }

    }
}
