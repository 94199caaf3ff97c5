/*
 * Serves the users of each workspace from CachedObjects, filtered by workspace ID and then by
 * status, e-mail or account name. createFromXml replaces a workspace's users wholesale: it deletes
 * them, builds one User per &lt;User&gt; child through fill, and stores the batch with one Update.
 * updateFromXml refills and stores a single existing user from the same element layout.
 * getInstance makes the single factory lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from IUserFactory and its callers (ChangeAccessSettingsApiTask, CancelUsersPipeTask, 068 guest
    /// screens): the users of each workspace, read from the server's &lt;Users&gt;&lt;User&gt; list, whose child elements
    /// carry the User fields (AccountName, Name, Email, Status, Allow*, AccessType). Status is "Owner", "Admin",
    /// "Guest" or "Pending".
    /// </summary>
    public class UserFactory : global::Utilities.CachedFactory<User>, IUserFactory
    {
        private static IUserFactory _objFactory;

        public static IUserFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new UserFactory();
            return _objFactory;
        }

        public List<User> getByWorkspace(Workspace objWS) => CachedObjects.Where(u => u.WorkspaceID == objWS.ID).ToList();

        /// <summary>
        /// Status is compared ignoring case, so "guest" and "Guest" both count.
        /// </summary>
        private List<User> byStatus(Workspace objWS, string pStatus) =>
            getByWorkspace(objWS).Where(u => string.Equals(u.Status, pStatus, StringComparison.OrdinalIgnoreCase)).ToList();

        public List<User> getGuestsByWorkspace(Workspace objWS) => byStatus(objWS, "Guest");

        public List<User> getPendingByWorkspace(Workspace objWS) => byStatus(objWS, "Pending");

        /// <summary>
        /// Gives the first owner when there are several, and null when there is none.
        /// </summary>
        public User getOwnerByWorkspace(Workspace objWS) => byStatus(objWS, "Owner").FirstOrDefault();

        /// <summary>
        /// E-mail matches ignoring case, whereas getByWorkspaceAndAccountName compares account
        /// names exactly, case included.
        /// </summary>
        public User GetByEmailAndWorkspace(string pEmail, Workspace pWorkspace) =>
            getByWorkspace(pWorkspace).FirstOrDefault(u => string.Equals(u.Email, pEmail, StringComparison.OrdinalIgnoreCase));

        public User getByWorkspaceAndAccountName(Workspace objWorkspace, string pAccountName) =>
            getByWorkspace(objWorkspace).FirstOrDefault(u => u.AccountName == pAccountName);

        public void deleteByWorkspace(Workspace objWorkspace) => getByWorkspace(objWorkspace).ForEach(Delete);

        /// <summary>
        /// Reads Data directly, so users with no AccountName key and users with an empty one are
        /// both deleted.
        /// </summary>
        public void deleteEmptyAccountNames(Workspace objWorkspace) =>
            getByWorkspace(objWorkspace).Where(u => string.IsNullOrEmpty(u.Data.TryGetValue("AccountName", out string n) ? n : null)).ToList().ForEach(Delete);

        /// <summary>Replaces the workspace's users by those of the list.</summary>
        public List<User> createFromXml(Workspace pWs, XmlNode objUsersXmlNode)
        {
            // Deleting first makes users missing from the new list disappear instead of lingering.
            deleteByWorkspace(pWs);
            // SelectNodes("User") takes only direct children named User.
            List<User> users = objUsersXmlNode.SelectNodes("User").Cast<XmlNode>().Select(n => createUserFromXml(pWs, n)).ToList();
            Update(users);
            return users;
        }

        public User createUserFromXml(Workspace pWs, XmlNode objUserXmlNode)
        {
            // Does not call Update itself; createFromXml stores the whole batch, and other callers
            // must store the result.
            User user = Create();
            user.WorkspaceID = pWs.ID;
            fill(objUserXmlNode, user);
            return user;
        }

        public void updateFromXml(Workspace pWs, XmlNode objUserXmlNode, User objUser)
        {
            objUser.WorkspaceID = pWs.ID;
            fill(objUserXmlNode, objUser);
            Update(objUser);
        }

        private static void fill(XmlNode pNode, User pUser)
        {
            // A missing element gives "" instead of null, so every field is set, even when the
            // element is absent.
            string text(string pName) => global::Utilities.EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(pName)?.InnerText ?? "");
            pUser.AccountName = text("AccountName");
            pUser.Name = text("Name");
            pUser.Email = text("Email");
            pUser.Status = text("Status");
            pUser.AllowInvite = global::Utilities.Parser.toBool(text("AllowInvite"));
            pUser.AllowFolderLink = global::Utilities.Parser.toBool(text("AllowFolderLink"));
            pUser.AllowWidget = global::Utilities.Parser.toBool(text("AllowWidget"));
            pUser.AllowEmail2Folder = global::Utilities.Parser.toBool(text("AllowEmail2Folder"));
            // Parses ignoring case; an absent element ("") or an unknown name falls back to
            // ReadOnly.
            pUser.AccessType = Enum.TryParse(text("AccessType"), true, out WorkspaceAccessType a) ? a : WorkspaceAccessType.ReadOnly;
        }
    }
}
