/*
 * Node store for workspaces. Rows are addressed by the lowered keys that Node keeps in PathKey and
 * ParentKey. It also offers a lookup by hash and size and a count of a parent's children.
 */
using DB.Repository;
using SyncLib.DB.Models;
using IO;

namespace SyncLib.DB.Repository
{
    public interface INodeRepository : IRepository<Node>
    {
        void DeleteByParentKey(string pParentKey, string pWorkspace);
        void DeleteNodeByPathKey(string pPathKey, string pWorkspaceName, NodeType pType);
        void DeleteTreeByPathKey(string pPathKey, string pWorkspaceName);
        void DeleteByPathKey(string pPathKey, string pWorkspaceName);
        Node GetByPathKey(string pPathKey, string pWorkspaceName);
        long GetChildNodeCount(string pParentKey, string pWorkspaceName);
        void Truncate();
        Node GetByHashAndSize(string pHash, long pSize, string pWorkspaceName);
    }
}
