/*
 * Looks up, builds and prunes Workspace objects held in a cached factory, which is reached through
 * the shared instance from getInstance. Most lookups scan the cached workspaces and return the
 * first match or null. The status-based lists instead start from acls fetched through AclFactory
 * and map each acl's WorkspaceID back to a workspace, reporting an inconsistent database when none
 * is found. Workspaces read from XML are matched by name, so a known workspace is updated together
 * with its local replica, while an unknown name gets a new workspace and a new replica. CleanUp
 * deletes workspaces that no acl refers to, along with their replicas, and two events let other
 * code react to label and initialization changes.
 */
using Client.DB.Entities;
using Client.Vault;
using Client.Workspace;
using ErrorHandling;
using IO.Path;
using Logging;
using BelnoZo.Business.VirtualDrive.Interfaces;
using DaldeNor;
using Dornevio.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using Sync;
using System.Xml;
using Sync.DB;
using Sync.DB.Entities;
using Utilities;

namespace BelnoZo.Business
{
    public class WorkspaceFactory : CachedFactory<Workspace>, IWorkspaceFactory
    {
        /// <summary>
        /// Backing field for getInstance; it is created on the first call and reused afterwards.
        /// </summary>
        public static WorkspaceFactory _objFactory;

        /// <summary>
        /// Only CleanUp writes to this logger.
        /// </summary>
        private readonly ILog log = LogManager.GetClassLogger(typeof(WorkspaceFactory));

        /// <summary>
        /// Signature of WorkspaceLabelChanged, which carries the old label, the new label and a
        /// vault name.
        /// </summary>
        public delegate void WorkspaceLabelChangedEventHandler(string pOldLabel, string pNewLabel, string vaultName);

        public delegate void WorkspaceInitializedUpdatedEventHandler(Workspace workspace);

        public static WorkspaceFactory getInstance()
        {
            if (_objFactory == null)
            {
                _objFactory = new WorkspaceFactory();
            }

            return _objFactory;
        }

        /// <summary>
        /// Resolved through the shared acl factory instance on each access rather than stored in a
        /// field; LocalReplicaFactory below works the same way.
        /// </summary>
        private IAclFactory AclFactory => BelnoZo.Business.AclFactory.getInstance();

        private ILocalReplicaFactory LocalReplicaFactory => BelnoZo.Business.LocalReplicaFactory.getInstance();

        public event WorkspaceLabelChangedEventHandler WorkspaceLabelChanged;

        public event WorkspaceInitializedUpdatedEventHandler InitializedUpdated;

        /// <summary>
        /// Maps an acl to its workspace by the acl's WorkspaceID through the cached lookup; the
        /// list builders below treat a null result as a database inconsistency.
        /// </summary>
        public Workspace getByAcl(Acl objAcl)
        {
            return GetObject(objAcl.WorkspaceID);
        }

        /// <summary>
        /// String.Equals(string) is an ordinal, case-sensitive comparison; the first cached
        /// workspace with that Name wins, and null means no match.
        /// </summary>
        public Workspace getByName(string sName)
        {
            foreach (Workspace objWorkspace in CachedObjects)
            {
                if (objWorkspace.Name.Equals(sName))
                {
                    return objWorkspace;
                }
            }

            return null;
        }

        // Added: the workspace import controllers (068) find a workspace by the label they list it under.
        public Workspace getByLabel(string sLabel)
        {
            // Uses the == operator, so a null sLabel matches a workspace whose Label is also null
            // instead of throwing.
            foreach (Workspace objWorkspace in CachedObjects)
            {
                if (objWorkspace.Label == sLabel)
                {
                    return objWorkspace;
                }
            }

            return null;
        }

        public Workspace getByLocalReplica(LocalReplica objLR)
        {
            foreach (Workspace objWorkspace in CachedObjects)
            {
                // Matches on the replica's ID stored in the workspace's LocalReplicaID; the first
                // such workspace is returned.
                if (objWorkspace.LocalReplicaID.Equals(objLR.ID))
                {
                    return objWorkspace;
                }
            }

            return null;
        }

        public Workspace getBySynchronizer(Synchronizer objSyncer)
        {
            foreach (Workspace objWorkspace in CachedObjects)
            {
                if (objWorkspace.SynchronizerID.Equals(objSyncer.ID))
                {
                    return objWorkspace;
                }
            }

            return null;
        }

        /// <summary>
        /// Combines the account's Inactive and Suspended acls; unlike the other acl-based lists
        /// there is no Contains check, so a workspace referenced by several of these acls appears
        /// once per acl.
        /// </summary>
        public List<Workspace> getInactiveOrSuspendedWorkspacesByAccount(Account objAccount)
        {
            List<Acl> objAcls = AclFactory.getByStatusAndAccount(AclState.Inactive, objAccount);
            objAcls.AddRange(AclFactory.getByStatusAndAccount(AclState.Suspended, objAccount));
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Acl objAcl in objAcls)
            {
                Workspace objWorkspace = getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    objWorkspaces.Add(objWorkspace);
                }
                else
                {
                    ErrorReportManager.Instance.Report(LogCode.InconsistentDatabase, "Inconsistent database!! There was an acl in the db, that referenced a non-existing workspace! This should never happen!!");
                }
            }

            return objWorkspaces;
        }

        /// <summary>
        /// Each active acl is mapped to its workspace, and Contains keeps one entry per workspace;
        /// for example, two active acls on the same workspace yield a single entry.
        /// </summary>
        public List<Workspace> getActive()
        {
            List<Acl> objAcls = AclFactory.getByStatus(AclState.Active);
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Acl objAcl in objAcls)
            {
                Workspace objWorkspace = getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    if (!objWorkspaces.Contains(objWorkspace))
                    {
                        objWorkspaces.Add(objWorkspace);
                    }
                }
                else
                {
                    ErrorReportManager.Instance.Report(LogCode.InconsistentDatabase, "Inconsistent database!! There was an acl in the db, that referenced a non-existing workspace! This should never happen!!");
                }
            }
            return objWorkspaces;
        }

        /// <summary>
        /// Same mapping and de-duplication as getActive, but over Inactive acls.
        /// </summary>
        public List<Workspace> getInActive()
        {
            List<Acl> objAcls = AclFactory.getByStatus(AclState.Inactive);
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Acl objAcl in objAcls)
            {
                Workspace objWorkspace = getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    if (!objWorkspaces.Contains(objWorkspace))
                    {
                        objWorkspaces.Add(objWorkspace);
                    }
                }
                else
                {
                    ErrorReportManager.Instance.Report(LogCode.InconsistentDatabase, "Inconsistent database!! There was an acl in the db, that referenced a non-existing workspace! This should never happen!!");
                }
            }
            return objWorkspaces;
        }

        /// <summary>
        /// Scans the cache rather than acls and keeps workspaces whose Status is Initialized and
        /// whose SyncStatus equals the argument.
        /// </summary>
        public List<Workspace> getInitializedBySyncState(SyncState pSyncStatus)
        {
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Workspace objWorkspace in CachedObjects)
            {
                if (objWorkspace.Status == DriveState.Initialized && objWorkspace.SyncStatus == pSyncStatus)
                {
                    objWorkspaces.Add(objWorkspace);
                }
            }
            return objWorkspaces;
        }

        /// <summary>
        /// Virtual, so a subclass can change which workspaces count as initialized.
        /// </summary>
        public virtual List<Workspace> getInitialized()
        {
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Workspace objWorkspace in CachedObjects)
            {
                if (objWorkspace.Status == DriveState.Initialized)
                {
                    objWorkspaces.Add(objWorkspace);
                }
            }
            return objWorkspaces;
        }

        /// <summary>
        /// Starts from the acls of all logged-on accounts and removes duplicates as getActive does.
        /// </summary>
        public virtual List<Workspace> getForLoggedOnAccounts()
        {
            List<Acl> objAcls = AclFactory.getAclsForLoggedOnAccounts();
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Acl objAcl in objAcls)
            {
                Workspace objWorkspace = getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    if (!objWorkspaces.Contains(objWorkspace))
                    {
                        objWorkspaces.Add(objWorkspace);
                    }
                }
                else
                {
                    ErrorReportManager.Instance.Report(LogCode.InconsistentDatabase, "Inconsistent database!! There was an acl in the db, that referenced a non-existing workspace! This should never happen!!");
                }
            }
            return objWorkspaces;
        }

        public Workspace createFromXml(XmlNode pWorkspaceXmlNode)
        {
            // Accepts either a parent node with a Workspace child or the Workspace element itself;
            // a missing WorkspaceName element throws NullReferenceException when InnerText is
            // read.
            XmlNode xmlNode = pWorkspaceXmlNode.SelectSingleNode("Workspace") ?? pWorkspaceXmlNode;
            string workspaceName = xmlNode.SelectSingleNode("WorkspaceName").InnerText;
            return GetWorkspaceByName(xmlNode, workspaceName);
        }

        public Workspace createFromApiXml(XmlNode pFileserversXmlNode)
        {
            // Accepts a node that holds Fileservers/Fileserver or the Fileserver element itself;
            // the name comes from FileserverName, falls back to Name, and throws if neither
            // exists.
            XmlNode xmlNode = pFileserversXmlNode.SelectSingleNode("Fileservers/Fileserver") ?? pFileserversXmlNode;
            string workspaceName = (xmlNode.SelectSingleNode("FileserverName") ?? xmlNode.SelectSingleNode("Name")).InnerText;
            return GetWorkspaceByName(xmlNode, workspaceName);
        }

        private Workspace GetWorkspaceByName(XmlNode objFileserverXmlNode, string strFileserverName)
        {
            // For a known workspace, its replica is looked up and both are updated in place. For
            // an unknown name, a new workspace and a new replica are created, and UpdateFromXml
            // then fills both from the same node.
            Workspace objWorkspace = getByName(strFileserverName);
            LocalReplica objLocalReplica;

            if (objWorkspace == null)
            {
                objWorkspace = Create();
                objLocalReplica = LocalReplicaFactory.Create();
            }
            else
            {
                objLocalReplica = LocalReplicaFactory.getByWorkspace(objWorkspace);
            }

            objWorkspace.UpdateFromXml(objFileserverXmlNode, strFileserverName, objLocalReplica);

            return objWorkspace;
        }

        public Workspace getByPath(string sPath)
        {
            // A null path or one shorter than three characters returns null without asking the
            // replica factory; otherwise only a mounted replica found by its current path is used.
            if (sPath != null && sPath.Length >= 3)
            {
                LocalReplica objLocalReplica = LocalReplicaFactory.getMountedByCurrentPath(sPath);

                if (objLocalReplica != null)
                {
                    return getByLocalReplica(objLocalReplica);
                }
            }

            return null;
        }

        /// <summary>
        /// Prefix match on the replica's current path, ending at a folder boundary so a sibling
        /// folder whose name starts with the same text does not match; the first mounted match
        /// wins. A null path throws.
        /// </summary>
        public Workspace getByFilePath(string pPath)
        {
            foreach (var objLocalReplica in LocalReplicaFactory.GetAll())
            {
                // Replicas with an empty CurrentPath are skipped because IsPathUnder treats an
                // empty root as containing every path.
                if (!string.IsNullOrEmpty(objLocalReplica.CurrentPath) && IsPathUnder(pPath, objLocalReplica.CurrentPath) && objLocalReplica.Mounted)
                {
                    return getInstance().getByLocalReplica(objLocalReplica);
                }
            }

            return null;
        }

        /// <summary>
        /// With root C:\Data, the path C:\Data\x.txt is under it because the next character is a
        /// separator. C:\Data2\x.txt is not, because the next character is 2. C:\Data itself is,
        /// because the lengths are equal. With root C:\Data\ every path that starts with it is
        /// under it, since the root already ends at a separator.
        /// </summary>
        internal static bool IsPathUnder(string pPath, string pRoot)
        {
            if (!pPath.StartsWith(pRoot))
            {
                return false;
            }

            if (pPath.Length == pRoot.Length || pRoot.Length == 0)
            {
                return true;
            }

            char last = pRoot[pRoot.Length - 1];
            if (last == '\\' || last == '/')
            {
                return true;
            }

            // Index pRoot.Length exists here because StartsWith passed and the lengths differ, so
            // pPath is longer than pRoot.
            char next = pPath[pRoot.Length];
            return next == '\\' || next == '/';
        }

        public void onWorkspaceLabelChanged(string pOldValue, string pNewValue, string vaultName)
        {
            // Raises WorkspaceLabelChanged only when there are subscribers; with none, the call
            // does nothing.
            if (WorkspaceLabelChanged != null)
            {
                WorkspaceLabelChanged(pOldValue, pNewValue, vaultName);
            }
        }

        /// <summary>
        /// Same acl-to-workspace mapping as getActive, over the account's Active and Suspended
        /// acls, with duplicates removed.
        /// </summary>
        public List<Workspace> getActiveOrSuspendedForAccount(Account objAcc)
        {
            List<Acl> objAcls = AclFactory.getByStatusAndAccount(AclState.Active, objAcc);
            objAcls.AddRange(AclFactory.getByStatusAndAccount(AclState.Suspended, objAcc));
            List<Workspace> objWorkspaces = new List<Workspace>();
            foreach (Acl objAcl in objAcls)
            {
                Workspace objWorkspace = getByAcl(objAcl);
                if (objWorkspace != null)
                {
                    if (!objWorkspaces.Contains(objWorkspace))
                    {
                        objWorkspaces.Add(objWorkspace);
                    }
                }
                else
                {
                    ErrorReportManager.Instance.Report(LogCode.InconsistentDatabase, "Inconsistent database!! There was an acl in the db, that referenced a non-existing workspace! This should never happen!!");
                }
            }
            return objWorkspaces;
        }

        public void onInitializedUpdated(Workspace workspace)
        {
            // The null-conditional invoke makes this a no-op when nothing is subscribed to
            // InitializedUpdated.
            InitializedUpdated?.Invoke(workspace);
        }

        public void CleanUp()
        {
            // A workspace counts as invalid when no acl in the factory has its ID as WorkspaceID.
            IEnumerable<Guid> workspaceIDsInAcl = AclFactory.GetAll().Select(acl => acl.WorkspaceID);

            // Both queries are deferred, so they are evaluated again at Any, at Count and at each
            // ToList, and workspaceIDsInAcl is enumerated once per workspace tested.
            var invalidWorkspaces = GetAll().Where(ws => !workspaceIDsInAcl.Contains(ws.ID));

            if (invalidWorkspaces.Any())
            {
                log.Info($"{invalidWorkspaces.Count()} workspaces found without acl.");
                // Replicas are looked up and deleted while their workspaces still exist; the
                // workspaces are deleted afterwards.
                invalidWorkspaces.Select(LocalReplicaFactory.getByWorkspace).ToList().ForEach(LocalReplicaFactory.Delete);
                invalidWorkspaces.ToList().ForEach(Delete);
            }
        }

    }
}
