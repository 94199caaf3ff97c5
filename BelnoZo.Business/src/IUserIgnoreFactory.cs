/*
 * Cached user ignore entries per workspace, queried by active state, pattern or UserIgnoreType,
 * deleted per workspace or type, and added or removed by pattern.
 */
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business
{
    public interface IUserIgnoreFactory : ICachedFactory<UserIgnore>
    {
        void deleteByWorkspace(Workspace objWorkspace);

        List<UserIgnore> getActiveForWorkspace(Workspace objWorkspace);

        List<UserIgnore> getActiveForWorkspace(string pWorkspaceName);

        UserIgnore getByPatternAndWorkspace(string strPattern, Workspace objWorkspace);

        List<UserIgnore> getByWorkspace(Workspace objWorkspace);

        List<UserIgnore> getByWorkspaceAndType(Workspace pWorkspace, UserIgnoreType pType);

        void deleteByWorkspaceAndType(Workspace pWorkspace, UserIgnoreType pType);

        #region Implemented in interface for the first time.
        /// <summary>
        /// Temporary is an alias of TempIgnore, so either name passes the same type.
        /// </summary>
        UserIgnore get(Workspace objWs, UserIgnoreType pType, UnisonIgnoreType pPatternType, string pPattern);

        void AddToIgnoreList(string strPattern, UserIgnoreType pType);

        /// <summary>
        /// Takes only a pattern, with no workspace or type, unlike the adding call above.
        /// </summary>
        void RemoveFromIgnoreList(string strPattern);
        #endregion
    }
}
