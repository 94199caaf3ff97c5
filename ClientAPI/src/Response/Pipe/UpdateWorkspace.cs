/*
 * A pipe message that updates a workspace's name, label, storage URL and team-members flag, each
 * read from its own element directly under Body. ToString writes all four back into the body in a
 * form that this constructor can parse again.
 */
using System;
using System.Xml;
using ClientAPI.Syncing;

namespace ClientAPI.Response.Pipe
{
    /// <summary>
    /// Update the details of a local workspace
    /// </summary>
    public class UpdateWorkspace : PipeMessage
    {
        private const string workspaceTag = "Workspace";
        private const string workspaceNameTag = "WorkspaceName";
        private const string workspaceLabelTag = "Label";
        private const string storageApiUrlTag = "StorageApiUrl";
        private const string onlyAllowTeamMembersTag = "OnlyAllowTeamMembers";

        public string WorkspaceName { get; private set; }

        public string WorkspaceLabel { get; private set; }

        public Uri StorageApiUrl { get; private set; }

        public bool OnlyAllowTeamMembers { get; set; }

        public UpdateWorkspace(XmlNode pipeMsg) : base(pipeMsg)
        {
            this.pipeMsg = pipeMsg;
            WorkspaceName = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceNameTag).InnerText;
            WorkspaceLabel = pipeMsg.SelectSingleNode(BodyTag + "/" + workspaceLabelTag).InnerText;

            Uri serverUrl;
            // Only an absolute URI is kept; a relative or malformed one, or empty text, leaves
            // StorageApiUrl null.
            if (Uri.TryCreate(pipeMsg.SelectSingleNode(BodyTag + "/" + storageApiUrlTag).InnerText, UriKind.Absolute, out serverUrl))
            {
                StorageApiUrl = serverUrl;
            }
            
            bool result;
            // bool.TryParse accepts "true" or "false" in any letter case; "1" or empty text fails
            // to parse, and the flag stays false.
            if (bool.TryParse(pipeMsg.SelectSingleNode(BodyTag + "/" + onlyAllowTeamMembersTag).InnerText, out result))
            {
                OnlyAllowTeamMembers = result;
            }
        }

        public override string ToString()
        {
            string message = base.ToString();
            // The fields are inserted just after "<Body>", located as the first "Body" plus 4 for
            // the tag name and 1 for the bracket. A null URL is written as an empty element, which
            // the constructor turns back into null, and the flag is written as True or False.
            return message.Insert(message.IndexOf(BodyTag) + BodyTag.Length + 1, 
                "<" + workspaceLabelTag + ">" + 
                WorkspaceLabel + 
                "</" + workspaceLabelTag + ">" + 
                "<" + workspaceNameTag + ">" + 
                WorkspaceName + 
                "</" + workspaceNameTag + ">" + 
                "<" + onlyAllowTeamMembersTag + ">" + 
                OnlyAllowTeamMembers.ToString() + 
                "</" + onlyAllowTeamMembersTag + ">" + 
                "<" + storageApiUrlTag + ">" + 
                (StorageApiUrl != null ? StorageApiUrl.ToString() : "") + 
                "</" + storageApiUrlTag + ">");
        }
    }
}
