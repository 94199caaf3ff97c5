/*
 * Keeps one access entry linking an account to a workspace, split across two stores. The roaming
 * store holds the account and workspace ids. The local store holds the state and the workspace
 * key, encrypted with a per-account crypt key. Create writes both rows, GetFromDB reads both,
 * ReLoad refreshes an existing instance from both, and UpdateChanges writes its values back. The
 * crypt key given to Create or GetFromDB is remembered so ReLoad and UpdateChanges can decrypt and
 * encrypt later; an instance built with the public constructor has none.
 */
using Logging;
using System;
using DB.Client.Workspace.UnitOfWork;
using Encryption;
using System.Security.Cryptography;
using DB.Client.Entity;
using DB.Client;

namespace Client.Workspace.Acl
{
    public class Acl : IAcl
    {
        private static ILog log = LogManager.GetClassLogger( typeof( Acl ) );
        /// <summary>
        /// Static, so one lock covers every instance: it serializes Create and UpdateChanges across
        /// all entries, while GetFromDB and ReLoad read without it.
        /// </summary>
        private static object writeLock = new object();

        public AclState State { get; protected set; }
        public Guid ID { get; protected set; }
        public Guid AccountID { get; protected set; }
        public Guid WorkspaceID { get; protected set; }
        public string WorkspaceKey { get; protected set; }
        /// <summary>
        /// Set only by the object initializers in Create and GetFromDB; it stays null for instances
        /// made directly through the constructor.
        /// </summary>
        private string storedCryptKey;

        /// <summary>
        /// Only stores the values given and touches neither store, so storedCryptKey is null and
        /// later ReLoad calls leave WorkspaceKey empty.
        /// </summary>
        public Acl( Guid ID, Guid accountID, Guid workspaceID, string workspaceKey, AclState state )
        {
            this.ID = ID;
            this.AccountID = accountID;
            this.WorkspaceID = workspaceID;
            this.State = state;
            this.WorkspaceKey = workspaceKey;
        }

        /// <summary>
        /// Writes the roaming row first, then the local row. Any exception is logged and turns into
        /// null; a roaming row already completed before a local failure is not removed here.
        /// </summary>
        public static IAcl Create( Guid accountID, Guid wokrkspaceID, string workspaceKey, string cryptKey )
        {
            Guid ID;

            try
            {
                lock( writeLock )
                {
                    ID = Guid.NewGuid();

                    using( ClientRoamingWorkspaceUnitOfWork webUnitOfWork = new ClientRoamingWorkspaceUnitOfWork() )
                    {
                        webUnitOfWork.Acls.Create( ID, accountID, wokrkspaceID );
                        webUnitOfWork.Complete();
                    }

                    using( ClientLocalWorkspaceUnitOfWork localUnitOfWork = new ClientLocalWorkspaceUnitOfWork() )
                    {
                        // A null workspaceKey throws NullReferenceException at ToString, which the
                        // catch below turns into a null result.
                        string eWorkspaceKey = Crypter.encrypt( workspaceKey.ToString(), cryptKey );
                        localUnitOfWork.Acls.Create( ID, eWorkspaceKey );
                        localUnitOfWork.Complete();
                    }

                    // The new entry always starts as Pending and keeps the plaintext key in memory
                    // alongside the crypt key used for it.
                    return new Acl( ID, accountID, wokrkspaceID, workspaceKey, AclState.Pending ) { storedCryptKey = cryptKey };
                }
            }
            catch( Exception ex )
            {
                log.Error( string.Format( "Failed to create a new Acl for account id: {0} and workspace id: {1}", accountID, wokrkspaceID ), ex );

                return null;
            }
        }

        /// <summary>
        /// Returns null if either row is missing or any exception occurs; otherwise it builds the
        /// entry from both rows.
        /// </summary>
        public static IAcl GetFromDB( Guid ID, string cryptKey )
        {
            AclState state;
            string workspaceKey = string.Empty;
            Guid accountID = default;

            try
            {
                // This random value never reaches the result: a found roaming row overwrites it,
                // and a missing one returns null.
                Guid workspaceID = Guid.NewGuid();

                using( ClientRoamingWorkspaceUnitOfWork webUnitOfWork = new ClientRoamingWorkspaceUnitOfWork() )
                {
                    DB.Client.Entity.Acl aclEntity = webUnitOfWork.Acls.Get( ID.ToString() );

                    if( aclEntity != null )
                    {
                        accountID = new Guid( aclEntity.AccountID );
                        workspaceID = new Guid( aclEntity.WorkspaceID );
                    }
                    else
                    {
                        return null;
                    }
                }

                using( ClientLocalWorkspaceUnitOfWork localUnitOfWork = new ClientLocalWorkspaceUnitOfWork() )
                {
                    DB.Client.Entity.Local.Acl aclEntity = localUnitOfWork.Acls.Get( ID.ToString() );

                    if( aclEntity != null )
                    {
                        // With an empty crypt key or stored key the entry still loads, with an
                        // empty WorkspaceKey but a real state.
                        if( !string.IsNullOrEmpty( cryptKey ) && !string.IsNullOrEmpty( aclEntity.WorkspaceKey ) )
                        {
                            workspaceKey = Crypter.decrypt( aclEntity.WorkspaceKey, cryptKey );
                        }

                        state = aclEntity.GetStatus();
                    }
                    else
                    {
                        return null;
                    }
                }

                return new Acl( ID, accountID, workspaceID, workspaceKey, state ) { storedCryptKey = cryptKey };
            }
            catch( CryptographicException )
            {
                log.Error( string.Format( "User not logged on: {0}", accountID ) );

                return null;
            }
            catch( Exception ex )
            {
                ex.GetType();

                log.Error( string.Format( "Failed to get and existing Acl for account id: {0}", accountID ), ex );

                return null;
            }
        }

        /// <summary>
        /// No lock and no exception handling, so store errors reach the caller. A missing row is
        /// only logged, and the fields that row would supply keep their old values.
        /// </summary>
        public void ReLoad()
        {
            using( ClientRoamingWorkspaceUnitOfWork webUnitOfWork = new ClientRoamingWorkspaceUnitOfWork() )
            {
                DB.Client.Entity.Acl aclEntity = webUnitOfWork.Acls.Get( ID.ToString() );

                if( aclEntity != null )
                {
                    this.WorkspaceID = new Guid( aclEntity.WorkspaceID );
                    this.AccountID = new Guid( aclEntity.AccountID );
                }
                else
                {
                    log.Error( string.Format( "Failed to reload Acl with: {0} the roaming account was not found", this.ID ) );
                }
            }

            using( ClientLocalWorkspaceUnitOfWork localUnitOfWork = new ClientLocalWorkspaceUnitOfWork() )
            {
                DB.Client.Entity.Local.Acl aclEntity = localUnitOfWork.Acls.Get( ID.ToString() );

                if( aclEntity != null )
                {
                    // Decrypts the stored key with the key this entry was loaded with; as in
                    // GetFromDB, it stays empty without one.
                    this.WorkspaceKey = string.IsNullOrEmpty( storedCryptKey ) || string.IsNullOrEmpty( aclEntity.WorkspaceKey ) ? string.Empty : Crypter.decrypt( aclEntity.WorkspaceKey, storedCryptKey );
                    this.State = aclEntity.GetStatus();
                }
                else
                {
                    log.Error( string.Format( "Failed to reload Acl with: {0} the local account was not found", this.ID ) );
                }
            }
        }

        /// <summary>
        /// Holds the shared lock for both writes. A missing row in either store is logged, and the
        /// other store is still written.
        /// </summary>
        public void UpdateChanges()
        {
            lock( writeLock )
            {
                using( ClientRoamingWorkspaceUnitOfWork webUnitOfWork = new ClientRoamingWorkspaceUnitOfWork() )
                {
                    DB.Client.Entity.Acl aclEntity = webUnitOfWork.Acls.Get( this.ID.ToString() );

                    if( aclEntity != null )
                    {
                        // Ids are stored as their string forms, the same forms GetFromDB and
                        // ReLoad parse back with new Guid.
                        aclEntity.WorkspaceID = this.WorkspaceID.ToString();
                        aclEntity.AccountID = this.AccountID.ToString();

                        webUnitOfWork.Complete();
                    }
                    else
                    {
                        log.Error( string.Format( "Failed to update Acl with: {0} the roaming account was not found", this.ID ) );
                    }

                    webUnitOfWork.Complete();
                }

                using( ClientLocalWorkspaceUnitOfWork localUnitOfWork = new ClientLocalWorkspaceUnitOfWork() )
                {
                    DB.Client.Entity.Local.Acl aclEntity = localUnitOfWork.Acls.Get( this.ID.ToString() );
                    if( aclEntity != null )
                    {
                        // Without a crypt key the stored key is left as it is.
                        if( !string.IsNullOrEmpty( storedCryptKey ) )
                        {
                            // An empty key is written unencrypted, and GetFromDB skips decrypting
                            // an empty stored key, so it reads back as empty.
                            aclEntity.WorkspaceKey = string.IsNullOrEmpty( this.WorkspaceKey ) ? this.WorkspaceKey : Crypter.encrypt( this.WorkspaceKey, storedCryptKey );
                        }
                        // The state is stored as its enum name.
                        aclEntity.Status = this.State.ToString();

                        localUnitOfWork.Complete();
                    }
                    else
                    {
                        log.Error( string.Format( "Failed to updaet Acl with: {0} the local account was not found", this.ID ) );
                    }

                    localUnitOfWork.Complete();
                }
            }
        }
    }
}
