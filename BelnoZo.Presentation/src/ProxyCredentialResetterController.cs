/*
 * Lists the usernames of stored proxy credentials in a form and lets the user delete the selected
 * one or all of them. Initialise subscribes to the form's button, load and closed events and to
 * the credential factory's update and delete events. Every factory event reloads the whole
 * username list into the form. The delete buttons only change the factory, so the list is redrawn
 * only when the factory raises one of those events. Closing the form removes every subscription
 * again.
 */
using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
	// ******************************************************
	// * Controller to reset stored proxy credentials.      *
	// ******************************************************
	public class ProxyCredentialResetterController : BaseController<IProxyCredentialResetter, ProxyCredentialResetterFormInfo>
	{
		#region Constructor...
		public ProxyCredentialResetterController( IProxyCredentialResetter pGuiInterface ) :        
			base( pGuiInterface )
		{
		}

		public ProxyCredentialResetterController( IProxyCredentialResetter pGuiInterface, ProxyCredentialResetterFormInfo pFormInfo ) :
			base( pGuiInterface, pFormInfo )
		{
		}
		#endregion

		#region Protected...
		protected override void initialise()
		{
			_GuiInterface.closeClicked += new ClickEventHandler( btnClose_Click );
			_GuiInterface.clearClicked += new ClickEventHandler( btnClear_Click );
			_GuiInterface.clearAllClicked += new ClickEventHandler( btnClearAll_Click );
			_GuiInterface.load += new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);

			// Register to proxy credential events...
			ProxyCredentialFactory.AllObjectsDeleted += new Utilities.CachedFactory<ProxyCredential>.AllObjectsDeletedEventHandler( ProxyCredentialFactory_AllObjectsDeleted );
			// Each factory handler ignores the objects it receives and re-reads all usernames, so
			// any change reaches the form, including changes not made through this form.
			ProxyCredentialFactory.ObjectsDeleted += new Utilities.CachedFactory<ProxyCredential>.ObjectsDeletedEventHandler( ProxyCredentialFactory_ObjectsDeleted );
			ProxyCredentialFactory.ObjectsUpdated += new Utilities.CachedFactory<ProxyCredential>.ObjectsUpdatedEventHandler( ProxyCredentialFactory_ObjectsUpdated );
		}
		#endregion

		#region Private...
		/// <summary>
		/// The factory subscriptions must be removed here because the factory keeps a reference to
		/// this controller through them. Otherwise, later credential changes would still call
		/// SetCredentials after the form has closed.
		/// </summary>
		private void _GuiInterface_closed(IForm sender)
		{
			// Unregister from proxy credential and form events...
			ProxyCredentialFactory.AllObjectsDeleted -= new Utilities.CachedFactory<ProxyCredential>.AllObjectsDeletedEventHandler(ProxyCredentialFactory_AllObjectsDeleted);
			ProxyCredentialFactory.ObjectsDeleted -= new Utilities.CachedFactory<ProxyCredential>.ObjectsDeletedEventHandler(ProxyCredentialFactory_ObjectsDeleted);
			ProxyCredentialFactory.ObjectsUpdated -= new Utilities.CachedFactory<ProxyCredential>.ObjectsUpdatedEventHandler(ProxyCredentialFactory_ObjectsUpdated);

			_GuiInterface.closeClicked -= new ClickEventHandler(btnClose_Click);
			_GuiInterface.clearClicked -= new ClickEventHandler(btnClear_Click);
			_GuiInterface.clearAllClicked -= new ClickEventHandler(btnClearAll_Click);
			_GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
			// Removing a newly built delegate works because delegates compare equal when they
			// share the same target and method.
			_GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
		}

		private void _GuiInterface_load()
		{
			_GuiInterface.SetCredentials( ProxyCredentialFactory.getUsernames() );
		}

		private void ProxyCredentialFactory_ObjectsUpdated( List<ProxyCredential> arrObjects )
		{
			_GuiInterface.SetCredentials( ProxyCredentialFactory.getUsernames() );
		}

		private void ProxyCredentialFactory_ObjectsDeleted( List<ProxyCredential> arrObjects )
		{
			_GuiInterface.SetCredentials( ProxyCredentialFactory.getUsernames() );
		}
		
		private void ProxyCredentialFactory_AllObjectsDeleted()
		{
			_GuiInterface.SetCredentials( ProxyCredentialFactory.getUsernames() );
		}

		/// <summary>
		/// The list is not refreshed here; the factory events refresh it.
		/// </summary>
		private void btnClear_Click()
		{
			ProxyCredentialFactory.deleteByUsername( _GuiInterface.getSelectedUserName() );
		}
		private void btnClearAll_Click()
		{
			ProxyCredentialFactory.DeleteAll();
		}

		/// <summary>
		/// Teardown is left to the closed handler, not done in this click handler.
		/// </summary>
		private void btnClose_Click()
		{
			_GuiInterface.Close();
			
		}
		#endregion
	}
}
