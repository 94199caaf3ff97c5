/*
 * Caches access entries in memory, keyed by id. Load lists every roaming row with its account id
 * and looks up that account's crypt key. It then loads each entry through Acl.GetFromDB, adding
 * new ones and reloading ones already cached. ReLoad and UpdateChanges pass the call to every
 * cached entry, and the Get methods filter the cache. Create does not add its result to the cache;
 * the entry appears after the next Load.
 */
using Accounts;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Logging;
using System.Linq;
using DB.Client;
using Client.Accounts;
using DB.Client.Workspace.UnitOfWork;

namespace Client.Workspace.Acl
{
    public class Acls : IAcls
    {
        private readonly IClientAccounts accounts;
        private readonly ILog applicationLog;
        /// <summary>
        /// Concurrent so lookups and adds from different threads don't corrupt the map.
        /// </summary>
        private ConcurrentDictionary<Guid, IAcl> acls = new ConcurrentDictionary<Guid, IAcl>();

        public Acls( ILog applicationLog, IClientAccounts accounts )
        {
            this.accounts = accounts;
            this.applicationLog = applicationLog;
        }

        public IAcl Create( Guid accountID, Guid wokrkspaceID, string workspaceKey, string cryptKey )
        {
            return Acl.Create( accountID, wokrkspaceID, workspaceKey, cryptKey );
        }

        public void Load()
        {
            applicationLog.Debug( "Load all acls from db" );

            Dictionary<Guid, Guid> accountsAclIDs = new Dictionary<Guid, Guid>();

            using( ClientRoamingWorkspaceUnitOfWork webUnitOfWork = new ClientRoamingWorkspaceUnitOfWork() )
            {
                // ToDictionary throws on a repeated id, and Load has no catch, so such an error
                // ends the whole load.
                accountsAclIDs = webUnitOfWork.Acls.GetAll().ToDictionary( a => new Guid( a.ID ), a => new Guid( a.AccountID ) );
            }

            foreach( KeyValuePair<Guid, Guid> acl in accountsAclIDs )
            {
                // An account not found here leaves the key empty, so that entry loads with an
                // empty WorkspaceKey.
                string cryptKey = string.Empty;

                IClientAccount clientAccount = accounts.GetAccountById( acl.Value );

                if( clientAccount != null )
                {
                    cryptKey = clientAccount.CryptKey;
                }

                IAcl aclFromDb = Acl.GetFromDB( acl.Key, cryptKey );

                if( aclFromDb != null )
                {
                    // An id already cached keeps its existing instance, which reloads with its own
                    // stored crypt key; the freshly read object is discarded, so references held
                    // elsewhere stay current.
                    if( !this.acls.TryAdd( aclFromDb.ID, aclFromDb ) )
                    {
                        if( this.acls.TryGetValue( acl.Key, out IAcl importedAcl ) )
                        {
                            importedAcl.ReLoad();
                        }
                    }
                }
            }
        }

        public void ReLoad()
        {
            applicationLog.Debug( "Reload all acls from db" );

            foreach( IAcl acl in this.acls.Values )
            {
                acl.ReLoad();
            }
        }

        public void UpdateChanges()
        {
            applicationLog.Debug( "Update all acls to db" );

            foreach( IAcl acl in this.acls.Values )
            {
                acl.UpdateChanges();
            }
        }

        public List<IAcl> GetAll()
        {
            return this.acls.Values.ToList();
        }

        /// <summary>
        /// Where is lazy: the filter runs when the caller enumerates, over the cache as it is then.
        /// </summary>
        public IEnumerable<IAcl> GetActive()
        {
            return this.acls.Values.Where( a => a.State == AclState.Active );
        }

        /// <summary>
        /// A null account throws NullReferenceException only when the result is enumerated.
        /// </summary>
        public IEnumerable<IAcl> GetByAccount( IAccount account )
        {
            return this.acls.Values.Where( a => a.AccountID == account.ID );
        }

        public IEnumerable<IAcl> GetByWorkspace( Guid workspaceId )
        {
            return this.acls.Values.Where( a => a.WorkspaceID == workspaceId );
        }

        public IEnumerable<IAcl> GetByWorkspaceAndStatus( Guid workspaceId, AclState state )
        {
            return this.acls.Values.Where( a => a.WorkspaceID == workspaceId && a.State == state );
        }
    }
}
