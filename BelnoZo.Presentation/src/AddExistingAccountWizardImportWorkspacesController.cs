/*
 * Shows the workspaces an existing account can reach, lets the user pick a drive letter for each,
 * and then activates or sets up each chosen workspace before moving on to the finish step of the
 * wizard. On load it reads the account's ACLs, adds one row per distinct workspace label, and for
 * workspaces not yet imported sends an asynchronous fileserver-info request whose reply fills in
 * the required disk space. On import it walks the chosen label/drive pairs, and ActivateWorkspace
 * picks one of four paths depending on which ACLs exist for logged-on and logged-off accounts. The
 * _blnImporting flag is shared between the import handler and the async reply handler.
 */
using System;
using System.Collections.Generic;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;
using BelnoZo.Business.API;
using Utilities;

namespace BelnoZo.Presentation
{
	public class AddExistingAccountWizardImportWorkspacesController : BaseController<IAddExistingAccountWizardImportWorkspaces, AddExistingAccountWizardImportWorkspacesFormInfo>
	{
		/// <summary>
		/// Set when import starts and never reset, so fileserver-info replies that arrive after
		/// that point are ignored by objGetFileserverInfoTask_OnApiMsgHandled.
		/// </summary>
		bool _blnImporting;
		
		public AddExistingAccountWizardImportWorkspacesController(IAddExistingAccountWizardImportWorkspaces pGuiInterface):base(pGuiInterface)
		{}
		
		public AddExistingAccountWizardImportWorkspacesController(IAddExistingAccountWizardImportWorkspaces pGuiInterface, AddExistingAccountWizardImportWorkspacesFormInfo pFormInfo):base(pGuiInterface, pFormInfo)
		{}
		
		/// <summary>
		/// Intialise the controller, adding specific event handlers as necessary. 
		/// </summary>
		protected override void initialise() 
		{
			// Every subscription made here is removed again in _GuiInterface_closed, so adding a
			// handler means adding its removal there too.
			_GuiInterface.importClicked += new genericEventHandler<Dictionary<string, string>>(_GuiInterface_importClicked);
			_GuiInterface.cancelClicked += new ClickEventHandler(_GuiInterface_cancelClicked);
			
			_GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
			_GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
		}

		void _GuiInterface_closed(IForm sender)
		{
			// Removing a freshly created delegate works because C# delegates compare equal by
			// target and method.
			_GuiInterface.importClicked -= new genericEventHandler<Dictionary<string, string>>(_GuiInterface_importClicked);
			_GuiInterface.cancelClicked -= new ClickEventHandler(_GuiInterface_cancelClicked);
			
			_GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
			_GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
		}

		/// <summary>
		/// The dictionary maps a workspace label to the drive letter chosen for it.
		/// </summary>
		void _GuiInterface_importClicked(Dictionary<string, string> pWorkspaceDriveLetters)
		{
			_blnImporting = true;
			_GuiInterface.SetMessage(GUIMessageCode.ImportingAccountsAndWorkspaces, GUIKnightRiderType.Loop);
			if (pWorkspaceDriveLetters.Count > 0)
			{
				foreach (string strKey in pWorkspaceDriveLetters.Keys)
				{
					// Pairs whose drive letter fails Drive.ValidFormat are skipped without notice,
					// and the wizard still goes on to the finish form.
					if (Drive.ValidFormat(pWorkspaceDriveLetters[strKey]))
					{
						Workspace objWorkspace = WorkspaceFactory.getByLabel(strKey);
						ActivateWorkspace(objWorkspace, pWorkspaceDriveLetters[strKey]);
					}
				}
			}
			// Runs only after every ActivateWorkspace call has returned, because the loop runs
			// synchronously inside this handler.
			_GuiInterface.ClearMessage();
			GUIManager.show(new FinishAddAccountWizardFormInfo(_FormInfo.Account, _FormInfo.AccountStatus));
			_GuiInterface.Close();
		}						

		void _GuiInterface_load()
		{
			// Stays true only when the account has no ACLs, because the first ACL always adds its
			// workspace and clears the flag.
			bool blnHasAccess = true;
			List<string> lstExistingWorkspaceLabels = new List<string>();
			List<Acl> lstAcls = AclFactory.getByAccount(_FormInfo.Account);
			foreach (Acl objAcl in lstAcls)
			{
				Workspace objWorkspace = WorkspaceFactory.GetObject(objAcl.WorkspaceID);
				// Several ACLs on the same workspace give one row: two ACLs for label "A" call
				// addWorkspace once.
				if (!lstExistingWorkspaceLabels.Contains(objWorkspace.Label))
				{
					addWorkspace(objWorkspace);
					blnHasAccess = false;
					lstExistingWorkspaceLabels.Add(objWorkspace.Label);
				}
			}
			if (blnHasAccess)
			{
				// This should not happen, user should not be in this situation
				GUIManager.show(new FinishAddAccountWizardFormInfo(_FormInfo.Account, _FormInfo.AccountStatus));
				_GuiInterface.Close();				
			}
			else
			{
				// The list is passed to the form even when it is empty, and in that case the
				// NoDriveAvailable message is shown as well.
				List<string> lstUnusedDriveLetters = LocalReplicaTask.getInstance().getUnusedDriveLetters();
				if (lstUnusedDriveLetters.Count == 0)
				{
					_GuiInterface.SetMessage(GUIMessageCode.NoDriveAvailable, GUIKnightRiderType.Static);
				}
				
				_GuiInterface.SetUnusedDriveLetters(lstUnusedDriveLetters);
				_GuiInterface.SetAvailableDiskSpace(FileSystem.getAvailableSpace(BelnoZo.Business.Settings.DataDir));
			}
		}
		
		void addWorkspace(Workspace objWorkspace)
		{
			int intInList = AclFactory.getByStatusAndWorkspace(AclState.Activated, objWorkspace).Count;
			int intInDownload = AclFactory.getByStatusAndWorkspace(AclState.Initialising, objWorkspace).Count;
			BelnoZo.Presentation.Interfaces.GUIWorkspaceType GuiWorkspaceType = objWorkspace.Type == WorkspaceType.Personal ? BelnoZo.Presentation.Interfaces.GUIWorkspaceType.Personal : BelnoZo.Presentation.Interfaces.GUIWorkspaceType.Generic;
			string strPreferredPath = null;
			bool blnImported = false;
			// Rows for workspaces that are not yet imported keep -2 and a null path, while
			// imported ones get 0.
			long lngAvailableSpace = -2;
			GUIMessageCode guiMessageCode = GUIMessageCode.ValidatedPathForThisWorkspaceCanOnlyBeDeterminedAfterValidationOfPassword;

			// If any Activated ACL exists, the row is marked imported with the LocalPath message.
			// If only Initialising ACLs exist, it gets AlreadyImported but stays unimported.
			// Either way it shows the replica's preferred path.
			if (intInList + intInDownload > 0)
			{
				// already imported
				LocalReplica objLocalReplica = LocalReplicaFactory.GetObject(objWorkspace.LocalReplicaID);
				strPreferredPath = objLocalReplica.PreferredPath;
				guiMessageCode = GUIMessageCode.AlreadyImported;
				if (intInList > 0)
				{
					blnImported = true;
					guiMessageCode = GUIMessageCode.LocalPath;
				}
				lngAvailableSpace = 0;
			}
			else
			{
				// not yet imported
				Account objLoggedOnAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
				// With no logged-on account, no size request is sent and the row keeps its
				// defaults.
				if (objLoggedOnAccount != null)
				{
					GetFileserverInfoApiTask objGetFileserverInfoTask = new GetFileserverInfoApiTask(objLoggedOnAccount, objWorkspace, true);
					objGetFileserverInfoTask.OnApiMsgHandled += new BaseApiTask<GetFileserverInfoApiResponse>.ApiMsgHandledEventHandler(objGetFileserverInfoTask_OnApiMsgHandled);
					objGetFileserverInfoTask.sendAsync();
				}
			}
			
			_GuiInterface.AddWorkspace(objWorkspace.Label, strPreferredPath, blnImported, guiMessageCode, GuiWorkspaceType, lngAvailableSpace);
		}
		
		void objGetFileserverInfoTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserverInfoApiResponse> e)
		{
			GetFileserverInfoApiTask objGetFileserverInfoTask = (GetFileserverInfoApiTask)sender;
			objGetFileserverInfoTask.OnApiMsgHandled -= new BaseApiTask<GetFileserverInfoApiResponse>.ApiMsgHandledEventHandler(objGetFileserverInfoTask_OnApiMsgHandled);
			// The handler unsubscribes itself first, so each task delivers at most one update,
			// even when the reply is dropped because import has begun.
			if (!_blnImporting)
			{
				if (e.Response.Success)
				{
					foreach (GetFileserverInfoApiResponse.FileserverElement objFileserver in e.Response.Fileservers)
					{
						_GuiInterface.SetRequiredDiskSpace(objFileserver.Label, objFileserver.Size);
					}
				}
				else
				{
					// On failure the workspace's row is given a required size of -1.
					if (objGetFileserverInfoTask.Workspace != null)
					{
						_GuiInterface.SetRequiredDiskSpace(objGetFileserverInfoTask.Workspace.Label, -1);
					}
				}
			}
		}				
		
		void _GuiInterface_cancelClicked()
		{
			// Close the form through _GuiInterface, the closed event will be handled in _GuiInterface_closed.
			_GuiInterface.Close();
		}		
		
		private void ActivateWorkspace(Workspace pWs, string pDriveLetter)
		{
			// The order is: logged-on Activated ACL, then logged-on Initialising ACL, then any
			// logged-off ACL, then no ACL at all. Each branch returns, so only the first match
			// runs, and only the first ACL's WorkspaceKey is used.
			List<Acl> lstAcls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Activated, pWs);
			if (lstAcls.Count > 0)
			{
				AclTask.getInstance().ActivateAcls(pWs, lstAcls[0].WorkspaceKey);
				return;
			}
			
			lstAcls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Initialising, pWs);
			if (lstAcls.Count > 0)
			{
				LocalReplica objLocalReplica = LocalReplicaFactory.getByWorkspace(pWs);
				// The replica's preferred path is saved only when it differs from the chosen
				// drive, so an unchanged drive causes no update.
				if (objLocalReplica.PreferredPath != pDriveLetter)
				{
					objLocalReplica.PreferredPath = pDriveLetter;
					LocalReplicaFactory.Update(objLocalReplica);
				}
				AclTask.getInstance().ActivateAcls(pWs, lstAcls[0].WorkspaceKey);
				WorkspaceTask.getInstance().Open(pWs);
				return;
			}
			
			lstAcls = AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Activated, pWs);
			lstAcls.AddRange(AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Initialising, pWs));
			if (lstAcls.Count > 0)
			{
				// Activation is handed to the password form, which receives the drive letter;
				// nothing is opened here.
				RequestPwd(lstAcls[0], pDriveLetter);
				return;
			}
			
			// With no ACL for any account, a new setup is made at the chosen drive before the
			// workspace is opened.
			WorkspaceTask.getInstance().setup(pWs, pDriveLetter);
			WorkspaceTask.getInstance().Open(pWs);
		}
		
		private void RequestPwd(Acl pAcl, string pDriveLetter)
		{
			Workspace objWorkspace = WorkspaceFactory.getByAcl(pAcl);
			Account objAccount = AccountFactory.GetObject(pAcl.AccountID);
			GUIManager.show(new RequestPasswordFormInfo(objAccount, objWorkspace, pDriveLetter));
		}
	}
}
