/*
 * Keeps a cache of ACLs, each linking an AccountID to a WorkspaceID with a state, and filters them
 * by account, workspace and state. Queries that need logon status look each account up through the
 * shared account factory, which in turn calls back into this factory for its workspace queries.
 * CleanUp deletes ACLs whose workspace ID matches no workspace that WorkspaceFactory returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ErrorHandling;
using Logging;
using DaldeNor;
using Utilities;


namespace BelnoZo.Business
{
    public class AclFactory : CachedFactory<Acl>, IAclFactory
    {
        private ILog log = LogManager.GetClassLogger("AclFactory");

        //singleton
        public static IAclFactory _objFactory;

        public static IAclFactory getInstance()
        {
            if (_objFactory == null)
            {
                _objFactory = new AclFactory();
            }
            return _objFactory;
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different account factory.
        /// </summary>
        protected virtual IAccountFactory AccountFactory => Business.AccountFactory.getInstance();

        public List<Acl> getByStatusAndAccount(AclState pStatus, Account objAcc)
        {
            List<Acl> lAcls = new List<Acl>();
            foreach (Acl objAcl in CachedObjects)
            {
                if (objAcl.AccountID.Equals(objAcc.ID) && objAcl.Status == pStatus)
                {
                    lAcls.Add(objAcl);
                }
            }
            return lAcls;
        }

        public List<Acl> getByStatus(AclState pStatus)
        {

            List<Acl> lAcls = new List<Acl>();
            foreach (Acl objAcl in CachedObjects)
            {
                if (objAcl.Status == pStatus)
                {
                    lAcls.Add(objAcl);
                }
            }
            return lAcls;
        }

        /// <summary>
        /// A null workspace gives an empty list, which callers passing a by-name lookup rely on. An
        /// exception on one ACL is reported and the loop moves on to the next.
        /// </summary>
        public List<Acl> getByStatusAndWorkspace(AclState pState, Workspace objWs)
        {
            if (objWs == null)
            {
                return new List<Acl>();
            }
            List<Acl> lAcls = new List<Acl>();
            foreach (Acl objAcl in CachedObjects)
            {
                try
                {
                    if (objAcl.WorkspaceID.Equals(objWs.ID) && objAcl.Status == pState)
                    {
                        lAcls.Add(objAcl);    
                    }
                }
                catch (Exception e)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.AclError, "Error while looping over Acls by workspace and status in Aclfactory.", e);
                }

            }
            return lAcls;

        }

        public List<Acl> getByWorkspace(Workspace objWS)
        {

            List<Acl> returnAcls = new List<Acl>();
            foreach (Acl objAcl in CachedObjects)
            {
                if (objAcl.WorkspaceID.Equals(objWS.ID))
                {
                    returnAcls.Add(objAcl);
                }
            }
            return returnAcls;

        }

        public List<Acl> getByWorkspace(Guid wsId)
        {
            List<Acl> returnAcls = new List<Acl>();
            foreach (Acl objAcl in CachedObjects)
            {
                if (objAcl.WorkspaceID.Equals(wsId))
                {
                    returnAcls.Add(objAcl);
                }
            }
            return returnAcls;
        }

        public List<Acl> getByAccount(Account objAccount)
        {
            var returnList = new List<Acl>();
            foreach (var acl in CachedObjects)
            {
                if (acl.AccountID.Equals(objAccount.ID))
                {
                    returnList.Add(acl);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the first ACL in cache order that matches both IDs, or null if none does.
        /// </summary>
        public Acl getByAccountAndWorkspace(Account objAccount, Workspace objWorkspace)
        {
            foreach (Acl objAcl in CachedObjects)
            {
                if (objAcl.AccountID.Equals(objAccount.ID))
                {
                    if (objAcl.WorkspaceID.Equals(objWorkspace.ID))
                    {
                        return objAcl;
                    }
                }

            }
            return null;
        }

        public List<Acl> getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState pState, Workspace pWs)
        {
            List<Acl> lAllAcls = getByStatusAndWorkspace(pState, pWs);
            List<Acl> lReturnAcls = new List<Acl>();

            foreach (Acl objAcl in lAllAcls)
            {
                Account objAcc = this.AccountFactory.GetObject(objAcl.AccountID);
                if(objAcc != null && objAcc.LogonStatus == LogonStatus.LoggedOn)
                {
                    lReturnAcls.Add(objAcl);
                }
            }

            return lReturnAcls;
        }
        public List<Acl> getAclsForLoggedOnAccountsByStatus(AclState pState)
        {
            List<Acl> lAllAcls = getByStatus(pState);
            List<Acl> lReturnAcls = new List<Acl>();

            foreach (Acl objAcl in lAllAcls)
            {
                Account objAcc = this.AccountFactory.GetObject(objAcl.AccountID);
                if (objAcc != null && objAcc.LogonStatus == LogonStatus.LoggedOn)
                {
                    lReturnAcls.Add(objAcl);
                }
            }

            return lReturnAcls;
        }

        public List<Acl> getAclsForLoggedOnAccounts()
        {
            List<Acl> lAllAcls = base.GetAll();
            List<Acl> lReturnAcls = new List<Acl>();
            
            foreach (Acl objAcl in lAllAcls)
            {
                Account objAcc = this.AccountFactory.GetObject(objAcl.AccountID);
                if (objAcc != null && objAcc.LogonStatus == LogonStatus.LoggedOn)
                {
                    lReturnAcls.Add(objAcl);
                }
            }
            return lReturnAcls;
        }

        public List<Acl> getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState pState, Workspace pWs)
        {
            List<Acl> lAllAcls = getByStatusAndWorkspace(pState, pWs);
            List<Acl> lReturnAcls = new List<Acl>();

            foreach (Acl objAcl in lAllAcls)
            {
                Account objAcc = this.AccountFactory.GetObject(objAcl.AccountID);
                // Uses "not LoggedOn" rather than "LoggedOff", so accounts in any other state,
                // such as LoggingOn, are kept.
                if (objAcc != null && objAcc.LogonStatus != LogonStatus.LoggedOn)
                {
                    lReturnAcls.Add(objAcl);
                }
            }

            return lReturnAcls;
        }

        public void CleanUp()
        {
            List<Guid> workspaceIDs = WorkspaceFactory.getInstance().GetAll().Select(ws => ws.ID).ToList();
            // Lazy query: Any, Count and ToList each re-run it. ACLs with an empty WorkspaceID are
            // exempt from deletion.
            IEnumerable<Acl> lAcls = base.GetAll().Where(acl => !acl.WorkspaceID.IsNullOrEmpty() && !workspaceIDs.Contains(acl.WorkspaceID));

            if (lAcls.Any())
            {
                log.Info($"{lAcls.Count()} Acl's found without workspace.");
                // ToList takes a fixed snapshot, so Delete runs over a set that no longer depends
                // on the cache it changes.
                lAcls.ToList().ForEach(Delete);
            }
        }

    }
}
