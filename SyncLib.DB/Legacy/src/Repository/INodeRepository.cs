/*
 * Node storage addressed by the PathKey and ParentKey values that Node builds in lowercase, with
 * most calls scoped to a workspace name. Child listings accept one or several parent keys and can
 * be filtered by ACL entries, and deletion works on a single node, a key, or a whole tree.
 */
using DB.Repository;
using IO;
using SyncLib.DB.Models;
using System.Collections.Generic;

namespace SyncLib.DB.Repository
{
    public interface INodeRepository : IRepository<Node>
    {
        void DeleteNodeByPathKey(string pPathKey, string pWorkspaceName, NodeType pType);
        void DeleteTreeByPathKey(string pPathKey, string pWorkspaceName);
        void DeleteByPathKey(string pPathKey, string pWorkspaceName);
        IEnumerable<Node> GetByPathKey(string pPathKey, string pWorkspaceName);
        Node GetFirstByPathKey(string pPathKey, string pWorkspaceName);

        List<Node> GetChildNodesByParentKey(string pParentKey, string pWorkspaceName);

        List<Node> GetChildNodesByParentKeys(List<string> pParentKeys, string pWorkspaceName);

        List<Node> GetChildNodesWithPermissionByParentKey(string pParentKey, List<Acl> pAcls, string pWorkspaceName);

        List<Node> GetChildNodesWithPermissionByParentKeys(List<string> pParentKeys, List<Acl> pAcls, string pWorkspaceName);

        bool Truncate();
        List<Node> ClearNodes();

        /// <summary>
        /// Finds a node in a workspace by content hash together with size.
        /// </summary>
        Node GetByHashAndSize(string pHash, long pSize, string pWorkspaceName);
    }
}
