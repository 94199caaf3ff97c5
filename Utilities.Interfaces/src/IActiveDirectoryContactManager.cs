using System.Collections.Generic;

namespace Utilities.Interfaces
{
    /// <summary>
    /// Represents a manager of Active Directory users and groups.
    /// </summary>
    public interface IActiveDirectoryContactManager
    {
        /// <summary>
        /// Searches a user or group with the specified query.
        /// </summary>
        /// <param name="pQuery">The query for searching.</param>
        /// <returns>The search results.</returns>
        List<ActiveDirectoryContact> searchUsersAndGroups(string pQuery);
        
        /// <summary>
        /// Searches a user with the specified query.
        /// </summary>
        /// <param name="pQuery">The query for searching.</param>
        /// <returns>The search results.</returns>
        List<ActiveDirectoryContact> searchUsers(string pQuery);
        
        /// <summary>
        /// Searches a user with the specified query.
        /// </summary>
        /// <param name="pQuery">The query for searching.</param>
        /// <param name="pOnlyOne">Only one result will be returned.</param>
        /// <returns>The search results.</returns>
        List<ActiveDirectoryContact> searchUsers(string pQuery, bool pOnlyOne);
        
        /// <summary>
        /// Searches a group with the specified query.
        /// </summary>
        /// <param name="pQuery">The query for searching.</param>
        /// <returns>The search results.</returns>
        List<ActiveDirectoryContact> searchGroups(string pQuery);

        /// <summary>
        /// Searches a group with the specified query.
        /// </summary>
        /// <param name="pQuery">The query for searching.</param>
        /// <param name="pOnlyOne">Only one result will be returned.</param>
        /// <returns>The search results.</returns>
        List<ActiveDirectoryContact> searchGroups(string pQuery, bool pOnlyOne);
    }
}
