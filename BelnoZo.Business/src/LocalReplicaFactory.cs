using System;
using System.Collections.Generic;
using System.Linq;
using Client.StaticSettings;
using IO.Filesystem;
using Logging;
using Dornevio.Sync.Replica;
using BelnoZo.Data.Workspace;
using BelnoZo.Data.Workspace.Relational;
using Utilities;

namespace BelnoZo.Business
{
    /// <summary>
    /// Cache of local replicas, one per workspace, found through the workspace's LocalReplicaID.
    /// </summary>
    public class LocalReplicaFactory : CachedFactory<LocalReplica>, ILocalReplicaFactory
    {
        private static ILocalReplicaFactory _objFactory;

        public static ILocalReplicaFactory getInstance()
        {
            if (_objFactory == null)
            {
                _objFactory = new LocalReplicaFactory();
            }
            return _objFactory;
        }

        public static IFilesystem FileSystem;

        public LocalReplica getByWorkspace(Workspace objWS)
        {
            // Scans from the end, so a later cached entry wins over an earlier duplicate.
            for (int i = CachedObjects.Count - 1; i >= 0; i--)
            {
                if (this.CachedObjects[i].ID.Equals(objWS.LocalReplicaID))
                {
                    return CachedObjects[i];
                }
            }
            return null;
        }

        /// <summary>
        /// New replicas start with the configured auto-sync interval and a file-system sync delay
        /// of 3.
        /// </summary>
        public override LocalReplica Create()
        {
            var localReplica = base.Create();
            localReplica.AutoSyncInterval = Settings.DefaultAutoSyncInterval;
            localReplica.FileSystemSyncDelay = 3;

            return localReplica;
        }

        ///<summary>
        /// Checks all the localreplica row's current path. If its part of the path its returned.
        ///</summary>
        public LocalReplica getMountedByCurrentPath(string sPath)
        {
            // we should get only one result ideally
            var result = this.CachedObjects.Where((l) => l.Mounted && WorkspaceFactory.IsPathUnder(sPath, l.CurrentPath)).OrderByDescending((l) => l.CurrentPath.Length);
            return result.FirstOrDefault();
        }

        ///<summary>
        /// Checks all the localreplica row's current path. If its part of the path its returned.
        ///</summary>
        public LocalReplica getByCurrentPath(string sPath)
        {
            // A prefix match ending at a folder boundary, so "C:\\Data" does not match "C:\\Data2\\x";
            // the longest matching path wins, and blank paths are skipped so they do not match everything.
            var result = this.CachedObjects.Where((l) =>
                    !string.IsNullOrWhiteSpace(l.CurrentPath) && WorkspaceFactory.IsPathUnder(sPath, l.CurrentPath)).OrderByDescending(
                    (l) => l.CurrentPath.Length);
            return result.FirstOrDefault();
        }
        
        public void UpdateSingle(LocalReplica localReplica)
        {
            Update(new List<LocalReplica> { localReplica });
        }
    }
}
