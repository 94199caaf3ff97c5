/*
 * Turns the body of a successful permissions reply into Permission objects, one for each
 * Permissions/Permission node, kept in document order. The two-argument constructor is for failure
 * replies and leaves the list empty. The three-argument constructor handles each node in turn. It
 * reads the four Allow flags leniently, and the text fields and the Access enum strictly. If it
 * throws, ResponseFactory turns the failure into a Status.Exception response.
 */
using ClientAPI.Response.Object;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ClientAPI.Response
{
    /// <summary>
    /// Parses Permissions/Permission nodes; a missing child element throws a
    /// NullReferenceException.
    /// </summary>
    public class GetPermissionsResponse : Response
    {
        /// <summary>
        /// Starts out empty, so failure responses expose an empty list rather than null.
        /// </summary>
        public List<Object.Permission> Permissions { get; } = new List<Object.Permission>();

        /// <summary>
        /// Used for non-success replies; no XML is read.
        /// </summary>
        public GetPermissionsResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public GetPermissionsResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
            // Every Allow flag below defaults to false when its text is not "true" or "false".
            foreach (XmlNode permissionNode in pXml.SelectNodes("Permissions/Permission"))
            {
                // bool.TryParse ignores case and surrounding whitespace, so "True" gives true
                // while "yes" leaves the flag false.
                var allowInviteString = permissionNode.SelectSingleNode("AllowInvite").InnerText;
                var allowInvite = false;
                // resultBool is reused for the three later flags, but each flag is assigned only
                // when its own parse succeeds, so no earlier value carries over.
                if (bool.TryParse(allowInviteString, out bool resultBool)) allowInvite = resultBool;
                var allowFolderLinkString = permissionNode.SelectSingleNode("AllowFolderLink").InnerText;
                var allowFolderLink = false;
                if (bool.TryParse(allowFolderLinkString, out resultBool)) allowFolderLink = resultBool;
                var allowWidgetString = permissionNode.SelectSingleNode("AllowWidget").InnerText;
                var allowWidget = false;
                if (bool.TryParse(allowWidgetString, out resultBool)) allowWidget = resultBool;
                var allowEmail2FolderString = permissionNode.SelectSingleNode("AllowEmail2Folder").InnerText;
                var allowEmail2Folder = false;
                if (bool.TryParse(allowEmail2FolderString, out resultBool)) allowEmail2Folder = resultBool;

                // The Access text must name an AccessType member, case-sensitive, or Enum.Parse
                // throws.
                var permission = new Object.Permission
                {
                    Email = permissionNode.SelectSingleNode("Email").InnerText,
                    RelativePath = permissionNode.SelectSingleNode("Path").InnerText,
                    AllowInvite = allowInvite,
                    AccessType = (AccessType)Enum.Parse(typeof(AccessType), permissionNode.SelectSingleNode("Access").InnerText),
                    AllowFolderLink = allowFolderLink,
                    AllowWidget = allowWidget,
                    AllowEmail2Folder = allowEmail2Folder,
                    Status = permissionNode.SelectSingleNode("Status").InnerText
                };
                // If a later node throws, the constructor never completes, so entries added before
                // it are lost too.
                Permissions.Add(permission);
            }
        }
    }
}
