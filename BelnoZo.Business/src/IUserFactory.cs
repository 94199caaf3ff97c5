/*
 * Extends the cached User factory with workspace-scoped queries and deletions, and with creating
 * and updating users from XML.
 */
using System.Collections.Generic;
using System.Xml;
using Utilities;

namespace BelnoZo.Business
{
    public interface IUserFactory : ICachedFactory<User>
    {
        /// <summary>
        /// Returns a list, so one XmlNode may yield several users; createUserFromXml takes a single
        /// node and returns one User.
        /// </summary>
        List<User> createFromXml(Workspace pWs, XmlNode objUsersXmlNode);
        void deleteByWorkspace(Workspace objWorkspace);
        User GetByEmailAndWorkspace(string pEmail, Workspace pWorkspace);
        List<User> getByWorkspace(Workspace objWS);
        List<User> getGuestsByWorkspace(Workspace objWS);
        User getOwnerByWorkspace(Workspace objWS);
        List<User> getPendingByWorkspace(Workspace objWS);
        void deleteEmptyAccountNames(Workspace objWorkspace);
        User getByWorkspaceAndAccountName(Workspace objWorkspace, string pAccountName);
        User createUserFromXml(Workspace pWs, XmlNode objUserXmlNode);
        /// <summary>
        /// Returns nothing and takes the User to update, so the caller's existing object is changed
        /// rather than replaced.
        /// </summary>
        void updateFromXml(Workspace pWs, XmlNode objUserXmlNode, User objUser);
    }
}
