using DB.Data;
using DB.Repository;
using System.Collections.Generic;
using System.Linq.Expressions;
using SyncLib.DB.Models;
using IO;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// The NodeRepository
    /// </summary>
    public abstract class NodeRepository : Repository<Node>, INodeRepository
    {
        /// <summary>
        /// Delete by parent key
        /// </summary>
        /// <param name="pParentKey">The key</param>
        /// <param name="pWorkspace">The Workspace</param>
        public abstract void DeleteByParentKey(string pParentKey, string pWorkspace);

        /// <summary>
        /// Truncate the table
        /// </summary>
        public abstract void Truncate();

        /// <summary>
        /// Get by Hash and Size
        /// </summary>
        /// <param name="pHash">The HashValue</param>
        /// <param name="pSize">The Size</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        /// <returns>The Node</returns>
        public abstract Node GetByHashAndSize(string pHash, long pSize, string pWorkspaceName);

        /// <summary>
        /// Delete a Node without children by its PathKey
        /// </summary>
        /// <param name="pPathKey">The PathKey</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        /// <param name="pType">The NodeType for deleting</param>
        public abstract void DeleteNodeByPathKey(string pPathKey, string pWorkspaceName, NodeType pType);

        /// <summary>
        /// Delete a Node and children by PathKey
        /// </summary>
        /// <param name="pPathKey">The PathKey</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        public abstract void DeleteTreeByPathKey(string pPathKey, string pWorkspaceName);

        /// <summary>
        /// Delete by PathKey
        /// </summary>
        /// <param name="pPathKey">The PathKey</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        public abstract void DeleteByPathKey(string pPathKey, string pWorkspaceName);

        /// <summary>
        /// Get By PathKey
        /// </summary>
        /// <param name="pPathKey">The PathKey</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        /// <returns>The Node</returns>
        public abstract Node GetByPathKey(string pPathKey, string pWorkspaceName);

        /// <summary>
        /// Get ChildNodes With Certain Permissions
        /// </summary>
        /// <param name="pParentKeys">The parent keys to use for getting the child nodes</param>
        /// <param name="pAcls">The Acls</param>
        /// <param name="pWorkspaceName">The Workspace where the nodes are inside</param>
        /// <returns>The child nodes</returns>
        public abstract List<Node> GetChildNodesWithPermissionByParentKeys(List<string> pParentKeys, List<Acl> pAcls, string pWorkspaceName);

        /// <summary>
        /// Returns child node count for the parent key
        /// </summary>
        /// <param name="pParentKey">The parent key</param>
        /// <param name="pWorkspaceName">The Workspace</param>
        /// <returns>count of children</returns>
        public abstract long GetChildNodeCount(string pParentKey, string pWorkspaceName);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">context</param>
        protected NodeRepository(IBraberiaContext context) : base(context)
        {
        }
    }
}
