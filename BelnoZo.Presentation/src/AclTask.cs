using System.Collections.Generic;
using Client.Vault;

namespace BelnoZo.Presentation
{
	/// <summary>
	/// Presentation-level entry point for applying a workspace's pending ACLs and for tearing down
	/// local workspace data once the last ACL is gone.
	/// </summary>
	public class AclTask : BelnoZo.Presentation.IAclTask
	{

		/// <summary>
		/// Gets the singleton instance of the AclTask class.
		/// </summary>
		/// <returns>The singleton instance of the AclTask class.</returns>
		public static BelnoZo.Presentation.IAclTask getInstance()
			{
			// Lazy creation with no lock, so two threads calling this at once for the first time
			// can each build an instance.
			if( _objTask == null ) _objTask = new BelnoZo.Presentation.AclTask( );
			return _objTask;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AclTask()
			{
		}

		/// <summary>
		/// Activates the pending acls of the logged on accounts for a workspace.
		/// </summary>
		/// <param name="pWs">The workspace the acls belong to.</param>
		/// <param name="pWorkspaceKey">The workspace key of the workspace the acls belong to.</param>

		public void ActivateAcls( BelnoZo.Business.Workspace pWs, string pWorkspaceKey )
			{
			// Both pending-to-apply and pending-to-delete ACLs are gathered so that a single
			// Update call covers them all.
			List<BelnoZo.Business.Acl> aclForLoggedOnAccounts = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace( BelnoZo.Business.AclState.PendingToApply, pWs );
			aclForLoggedOnAccounts.AddRange( AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace( BelnoZo.Business.AclState.PendingToDelete, pWs ) );

			foreach( BelnoZo.Business.Acl acl in aclForLoggedOnAccounts )
				{
				if( acl.Status == BelnoZo.Business.AclState.PendingToApply )
					{
					// Only newly applied ACLs take the new key; pending-to-delete ACLs keep the
					// key they already had.
					acl.WorkspaceKey = pWorkspaceKey;
				}
				// Pending-to-delete ACLs are also set to Applied here, so this call makes them
				// active again instead of removing them.
				acl.Status = BelnoZo.Business.AclState.Applied;
			}
			
			AclFactory.Update( aclForLoggedOnAccounts );
		}

		/// <summary>
		/// Deletes an Acl from the local session.
		/// </summary>
		/// <param name="pAcl">The acl to delete.</param>
		public void Delete( BelnoZo.Business.Acl pAcl )
			{
			// The ACL is deleted first, so the counts below no longer include it.
			AclFactory.Delete( pAcl );

			BelnoZo.Business.IWorkspaceFactory workspaceFactory = WorkspaceFactory;

			BelnoZo.Business.Workspace ws = workspaceFactory.GetObject( pAcl.WorkspaceID );

			// Teardown starts only when no logged-on account still holds an applied ACL on this
			// workspace.
			if( AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace( BelnoZo.Business.AclState.Applied, ws ).Count == 0 )
				{

				// Close vault if connected before delete
				if( ws != null && ( ws.Status == DriveState.Connected || ws.Status == DriveState.Connecting ) )
					{
					WorkspaceTask.getInstance().Close( ws );
				}

				// These counts cover every account, not just logged-on ones; another account's
				// applied or pending-to-delete ACL keeps the workspace.
				if( AclFactory.getByStatusAndWorkspace( BelnoZo.Business.AclState.Applied, ws ).Count == 0 && AclFactory.getByStatusAndWorkspace( BelnoZo.Business.AclState.PendingToDelete, ws ).Count == 0 )
					{

					// If the workspace no longer have the user as an acl profile, remove it from the account service
					if( ws != null ) WorkspaceTask.getInstance().@remove( ws );
					// Stays 0 when ws is null, and the null check below then skips the deletes.
					int aclCount = 0;
					if( ws != null ) aclCount = AclFactory.getByWorkspace( ws ).Count;

					if( ws != null && aclCount == 0 )
						{
						// Permissions and the local replica are removed before the workspace
						// record, so nothing is left pointing at a deleted workspace.
						PermissionFactory.deleteByWorkspace( ws );

						BelnoZo.Business.ILocalReplicaFactory localReplicaFactory = LocalReplicaFactory;
						BelnoZo.Business.LocalReplica localReplica = localReplicaFactory.getByWorkspace( ws );
						if( localReplica != null ) localReplicaFactory.Delete( localReplica );

						workspaceFactory.Delete( ws );
					}
				}
			}
		}

		/// <summary>
		/// Static singleton instance.
		/// </summary>
		private static BelnoZo.Presentation.IAclTask _objTask;

		/// <summary>
		/// Each factory property resolves its singleton on every access instead of caching it.
		/// </summary>
		private BelnoZo.Business.IAclFactory AclFactory
			{
			get { return BelnoZo.Business.AclFactory.getInstance( ); }
		}

		private BelnoZo.Business.IPermissionFactory PermissionFactory
			{
			get { return BelnoZo.Business.PermissionFactory.getInstance( ); }
		}

		private BelnoZo.Business.ILocalReplicaFactory LocalReplicaFactory
			{
			get { return BelnoZo.Business.LocalReplicaFactory.getInstance( ); }
		}

		private BelnoZo.Business.IWorkspaceFactory WorkspaceFactory
			{
			get { return BelnoZo.Business.WorkspaceFactory.getInstance( ); }
		}
	}
}
