/*
 * Removes a workspace for every logged-on account. Load looks up the logged-on account with the
 * highest permissions for the workspace. If there is none, it reports an error and closes;
 * otherwise it shows that account's email and the workspace label. Removal closes the workspace
 * and marks each logged-on account's ACL ToBeDeleted with its key cleared. The workspace itself is
 * removed only when no Active or LogoffPermission ACL remains. Finally, the local database file is
 * deleted and the removal is logged.
 */
using ErrorHandling;
using Logging;
using DaldeNor;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities.Service;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace BelnoZo.Presentation
{
	public class RemoveWorkspaceController : BaseController<IRemoveWorkspace, RemoveWorkspaceFormInfo>
	{
		private static readonly ILog log = LogManager.GetClassLogger( typeof( RemoveWorkspaceController ) );
		/// <summary>
		/// Filled in by the load handler; here it only supplies the email shown on the form.
		/// </summary>
		protected Account _objAccount;
		public RemoveWorkspaceController( IRemoveWorkspace pGuiInterface )
			: base( pGuiInterface ) { }

		public RemoveWorkspaceController( IRemoveWorkspace pGuiInterface, RemoveWorkspaceFormInfo pFormInfo )
			: base( pGuiInterface, pFormInfo ) { }

		protected override void initialise( )
		{
			_GuiInterface.load += new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.cancelClicked += new ClickEventHandler( btnCancel_Click );
			_GuiInterface.removeWorkspaceClicked += new ClickEventHandler( btnRemoveWorkspace_Click );
			_GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
		}

		private void _GuiInterface_closed( IForm sender )
		{
			_GuiInterface.load -= new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.cancelClicked -= new ClickEventHandler( btnCancel_Click );
			_GuiInterface.removeWorkspaceClicked -= new ClickEventHandler( btnRemoveWorkspace_Click );
			_GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
		}

		private void _GuiInterface_load( )
		{
			_objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace( MyFormInfo.Workspace );
			if( _objAccount == null )
			{
				Singleton<ErrorReportManager>.Instance.Report( LogCode.RemoveWorkspaceError,
					  "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + MyFormInfo.Workspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!" );
				_GuiInterface.SetMessage( LogCode.RemoveWorkspaceError, GUIKnightRiderType.Off );
				_GuiInterface.Close( );
				return;
			}

			_GuiInterface.SetAccount( _objAccount.Email );
			_GuiInterface.SetWorkspaceLabel( MyFormInfo.Workspace.Label );
		}

		private void btnCancel_Click( )
		{
			_GuiInterface.Close( );
		}

		private void btnRemoveWorkspace_Click( )
		{
			_GuiInterface.SetMessage( GUIMessageCode.RemovingServerMount, GUIKnightRiderType.Centre );

			// close the workspace
			WorkspaceTask.getInstance( ).Close( MyFormInfo.Workspace, true );

			// The accounts are read after the workspace is closed. Each one is expected to have an
			// ACL for this workspace.
			List<Account> accounts = AccountFactory.getLoggedOnAccountsByWorkspace( MyFormInfo.Workspace );
			List<Acl> acls = new List<Acl>( );

			foreach( Account account in accounts )
			{
				Acl acl = AclFactory.getByAccountAndWorkspace( account, MyFormInfo.Workspace );
				// Clearing the key and marking ToBeDeleted happens in memory. All the changed ACLs
				// are written in the single AclFactory.Update call that follows the loop.
				acl.WorkspaceKey = string.Empty;
				acl.Status = AclState.ToBeDeleted;
				acls.Add( acl );
			}
			AclFactory.Update( acls );

			//If no active ACL, then remove the ACL
			if( ( AclFactory.getByStatusAndWorkspace( AclState.Active, MyFormInfo.Workspace ).Count +
						AclFactory.getByStatusAndWorkspace( AclState.LogoffPermission, MyFormInfo.Workspace ).Count ) == 0 )
			{
				// Reached only when both counts are zero. For example, 0 Active plus 1
				// LogoffPermission gives 1, and the workspace is kept.
				WorkspaceTask.getInstance( ).removeWorkspace( MyFormInfo.Workspace );
			}

			//Delete the database
			string objFile = string.Format(
							  "{0}{1}{2}.db",
							  Settings.ArchivesDir,
							  Path.DirectorySeparatorChar,
							  MyFormInfo.Workspace.Name
							  );
			// The file is ArchivesDir, a separator and the workspace Name plus ".db", e.g.
			// "archives/ws1.db" for Name "ws1" where the separator is '/'. A failed delete is
			// reported but does not stop the form from closing.
			try
			{
				if( File.Exists( objFile ) )
				{
					File.Delete( objFile );
				}
			}
			catch( Exception ex ) { Singleton<ErrorReportManager>.Instance.Report( LogCode.RMDestroyScripts, "Failed to destroy local db" + objFile + ": Failed to delete the Sparse image.", ex ); }

			log.Info( string.Format( "Fileserver {0} ({1}) has been removed for all Logged On Accounts.", MyFormInfo.Workspace.Label, MyFormInfo.Workspace.Name ) );


			_GuiInterface.ClearMessage( );
			_GuiInterface.Close( );
		}
	}

}
