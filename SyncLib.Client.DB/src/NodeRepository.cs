/*
 * Client overrides of the shared node repository for a single local Nodes table. Lookups and
 * deletes match on path or parent keys and mostly disregard the workspace name and ACL arguments,
 * and deletes run as raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Models;
using IO;
using Microsoft.Data.Sqlite;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.DB.Repository;

namespace SyncLib.Client.DB
{
    public class NodeRepository : SyncLib.DB.Repository.NodeRepository, IClientNodeRepository
    {
        public NodeRepository(IBraberiaContext context) : base(context)
        {
        }
        
        public override void Truncate()
        {
            Context.ExecuteSqlCommand($"DELETE FROM Nodes");
        }

        /// <summary>
        /// The client does no hash-and-size lookup; this always returns null.
        /// </summary>
        public override Node GetByHashAndSize(String pHash, long pSize, String pWorkspaceName)
        {
            return null;
        }

        public override Node GetByPathKey(String pPathKey, String pWorkspaceName)
        {
            return Find(node => node.PathKey == pPathKey).FirstOrDefault();
        }

        /// <summary>
        /// Files remove a single row; any other node type removes the node and its whole subtree.
        /// </summary>
        public override void DeleteNodeByPathKey(String pPathKey, String pWorkspaceName, NodeType pType)
        {
            if (pType == NodeType.File)
            {
                DeleteByPathKey(pPathKey, pWorkspaceName);
            }
            else
            {
                DeleteTreeByPathKey(pPathKey, pWorkspaceName);
            }
        }

        public override void DeleteTreeByPathKey(String pPathKey, String pWorkspaceName)
        {
            // Wildcards in the key are escaped with '!' so they match literally: key "a_b" becomes
            // the pattern "a!_b" plus the separator and "%", which matches only descendants. The
            // node itself is then removed by the exact-key delete.
            Context.ExecuteSqlCommand($"DELETE FROM Nodes WHERE PathKey like @pathkey ESCAPE '!';", new SqliteParameter("@pathkey", pPathKey.Replace("!", "!!").Replace("%", "!%").Replace("_", "!_") + System.IO.Path.DirectorySeparatorChar+"%"));
            DeleteByPathKey(pPathKey, pWorkspaceName);
        }

        public override void DeleteByPathKey(String pPathKey, String pWorkspaceName)
        {
            Context.ExecuteSqlCommand("DELETE FROM Nodes WHERE PathKey = @PathKey", new SqliteParameter("@PathKey", pPathKey));
        }

        public List<Node> GetChildNodesByParentKeys(List<String> pParentKeys)
        {
            return Find(node => pParentKeys.Contains(node.ParentKey)).ToList();
        }

        /// <summary>
        /// The ACL and workspace arguments are not applied; one query runs per parent key, and the
        /// results are concatenated in key order.
        /// </summary>
        public override List<Node> GetChildNodesWithPermissionByParentKeys(List<string> pParentKeys, List<Acl> pAcls, string pWorkspaceName)
        {
            var nodes = new List<Node>();
            foreach(string parentKey in pParentKeys)
            {
                nodes.AddRange(Find(node => node.ParentKey == parentKey));

            }
            return nodes;
        }
        
        public override void DeleteByParentKey(String pParentKey, String pWorkspace)
        {
            Context.ExecuteSqlCommand("DELETE FROM Nodes WHERE ParentKey = @ParentKey", new SqliteParameter("@ParentKey", pParentKey));
        }

        /// <summary>
        /// Unlike the other lookups here, the count also filters on workspace name.
        /// </summary>
        public override long GetChildNodeCount(String pParentKey, String pWorkspaceName)
        {
            return Count(n => n.WorkspaceName == pWorkspaceName && n.ParentKey == pParentKey);
        }
    }
}
