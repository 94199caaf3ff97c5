using ErrorHandling;
using Logging;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation
{
	public class RemoveAccountController : BaseController<IRemoveAccount, RemoveAccountFormInfo>
	{
		private ILog log = LogManager.GetClassLogger( "RemoveAccountController" );
		public RemoveAccountController( IRemoveAccount pGuiInterface )
			: base( pGuiInterface ) { }

		public RemoveAccountController( IRemoveAccount pGuiInterface, RemoveAccountFormInfo pFormInfo )
			: base( pGuiInterface, pFormInfo ) { }

		protected override void initialise( )
		{
			_GuiInterface.cancelClicked += new ClickEventHandler( btnCancel_Click );
			_GuiInterface.okClicked += new ClickEventHandler( btnOK_Click );
			_GuiInterface.load += new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
		}

		private void _GuiInterface_closed( IForm sender )
		{
			_GuiInterface.cancelClicked -= new ClickEventHandler( btnCancel_Click );
			_GuiInterface.okClicked -= new ClickEventHandler( btnOK_Click );
			_GuiInterface.load -= new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
		}


		private void _GuiInterface_load( )
		{
			_GuiInterface.SetEmailAddress( MyFormInfo.Account.Email );
		}
		private void btnCancel_Click( )
		{
			_GuiInterface.Close( );
		}

		private void btnOK_Click( )
		{
			_GuiInterface.SetMessage( GUIMessageCode.RemovingAccount, GUIKnightRiderType.Centre );

			List<Acl> lstAllByAccount = AclFactory.getByAccount( MyFormInfo.Account );
			List<Workspace> lstWorkspaces = new List<Workspace>( );

			foreach( Acl objAcl in lstAllByAccount )
			{
				Workspace objTmpWorkspace = WorkspaceFactory.GetObject( objAcl.WorkspaceID );

				if( objTmpWorkspace != null )
				{
					lstWorkspaces.Add( objTmpWorkspace );
				}
			}

			//Delete all the ACLs for the workspaces for account
			foreach( Acl objAcl in lstAllByAccount )
			{
				AclTask.getInstance( ).Delete( objAcl );
			}

			//Will Logout for this account on the server as well
			ApiTaskFactory.getInstance( ).CreateLogoutApiTask( MyFormInfo.Account.Token ).sendAsync( );

			// mark the account for deletion
			AccountFactory.Delete( MyFormInfo.Account );

			UpdateLogOffPermissions( MyFormInfo.Account, lstWorkspaces );

			//Show the AddAccountForm
			if( AccountFactory.GetAll( ).Count > 0 )
			{
				if( AccountFactory.getLoggedOnAccounts( ).Count == 0 )
				{
					GUIManager.show( new LogonFormInfo( ) );
				}
			}
			else
			{
				GUIManager.show( new AddAccountWizardFormInfo( ) );
			}

			_GuiInterface.ClearMessage( );
			_GuiInterface.Close( );
		}

		private void UpdateLogOffPermissions( Account objAcc, List<Workspace> lstWorkspaces )
		{

			foreach( Workspace objWorkspace in lstWorkspaces )
			{
				var objReplica = ReplicaManager.Get( objWorkspace.Name );
				/// ONLY Update the Permissions for the Replica if it exists
				/// In a scenario where the account is added but the mount
				/// was unsuccessful, then the permissions for all others
				/// including the account will be updated because the 
				/// intended workspace (for which mount failed) 
				/// has no replica for the logoff account
				/// resulting in all permissions registered against this objAcc
				/// object that aren't reflective of reality
				objReplica?.PermissionUpdater.RemoveAccount( objAcc.ID );
			}

		}
	}
}
