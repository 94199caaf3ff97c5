/*
 * Declares node storage operations as abstract members, keyed by path key, parent key, or hash and
 * size, and each scoped by workspace name, for concrete stores to implement. Only the constructor
 * has a body here, and it hands the context to the base repository.
 */
using DB.Data;
using DB.Repository;
using IO;
using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.DB.Repository
{
    public abstract class NodeRepository : Repository<Node>, INodeRepository
    {
        protected NodeRepository(IBraberiaContext context) : base(context)
        { }

        #region Delete

        public abstract void DeleteByParentKey(string pParentKey, string pWorkspace);
        public abstract bool Truncate();
        #endregion Delete

        #region Retrieve

        public abstract Node GetByHashAndSize(string pHash, long pSize, string pWorkspaceName);

        public abstract List<Node> ClearNodes();

        public abstract void DeleteNodeByPathKey(string pPathKey, string pWorkspaceName, NodeType pType);

        public abstract void DeleteTreeByPathKey(string pPathKey, string pWorkspaceName);

        public abstract void DeleteByPathKey(string pPathKey, string pWorkspaceName);

        public abstract IEnumerable<Node> GetByPathKey(string pPathKey, string pWorkspaceName);

        public abstract Node GetFirstByPathKey(string pPathKey, string pWorkspaceName);

        public abstract List<Node> GetChildNodesByParentKey(string pParentKey, string pWorkspaceName);

        public abstract List<Node> GetChildNodesByParentKeys(List<string> pParentKeys, string pWorkspaceName);

        /// <summary>
        /// These lookups take the caller's ACL list alongside the parent key or keys, unlike the
        /// plain child lookups above.
        /// </summary>
        public abstract List<Node> GetChildNodesWithPermissionByParentKey(string pParentKey, List<Acl> pAcls, string pWorkspaceName);

        public abstract List<Node> GetChildNodesWithPermissionByParentKeys(List<string> pParentKeys, List<Acl> pAcls, string pWorkspaceName);
       
        #endregion
    }
}
