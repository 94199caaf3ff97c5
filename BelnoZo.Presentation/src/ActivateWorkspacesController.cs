/*
 * Drives a form that lists the inactive or suspended workspaces reachable through logged-on
 * accounts and activates the ones the user picks, each on a chosen drive letter. On load it fills
 * _lstWorkspaces and the form through AddWorkspace, then subscribes to workspace, ACL and account
 * factory events so the list follows later changes; the closed handler removes those subscriptions
 * again. AddWorkspace either shows local replica data for workspaces with waiting ACLs or starts
 * an asynchronous fileserver query whose answer fills in the required disk space. Activation walks
 * the label-to-drive-letter map and sends each workspace down one of four paths in
 * ActivateWorkspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Threading;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.Interfaces;
using Utilities.ErrorReporting;
using BelnoZo.Presentation.FormInfo;

namespace BelnoZo.Presentation
{
    public class ActivateWorkspacesController : BaseController<IActivateWorkspaces, ActivateWorkspacesFormInfo>
    {
        /// <summary>
        /// Workspaces currently shown as rows on the form; created in the load handler, so the
        /// factory handlers that read it are attached only after it exists.
        /// </summary>
        List<Workspace> _lstWorkspaces;
        /// <summary>
        /// Set when activation starts; fileserver answers arriving after that are not applied to
        /// the form.
        /// </summary>
        bool _blnImporting;

        #region construction
        public ActivateWorkspacesController(IActivateWorkspaces pGuiInterface)
            : base(pGuiInterface) 
        {
        }

        public ActivateWorkspacesController(IActivateWorkspaces pGuiInterface, ActivateWorkspacesFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo) 
        {
        }
        #endregion

        /// <summary>
        /// Fetched from the singleton on every access; virtual so a subclass can supply another
        /// implementation, and ActivateWorkspace reaches the task only through these properties.
        /// </summary>
        protected virtual IWorkspaceTask WorkspaceTask
        {
            get { return BelnoZo.Presentation.WorkspaceTask.getInstance(); }
        }

        protected virtual IAclTask AclTask
        {
            get { return BelnoZo.Presentation.AclTask.getInstance(); }
        }

        /// <summary>
        /// Only the form's own events are attached here; factory events wait for the load handler.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.activateClicked += new genericEventHandler<Dictionary<String,String>>(_GuiInterface_importClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);            
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
        }

        #region event handlers
        void AccountFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Resyncs the list with the current logged-on accounts, since a deleted account can take
        /// workspaces out of reach, and closes the form once nothing is left.
        /// </summary>
        void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            UpdateWorkspaceList();
            if (_lstWorkspaces.Count == 0)
            {
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Same resync as for deletions, because a changed account can add or drop reachable
        /// workspaces.
        /// </summary>
        void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            UpdateWorkspaceList();
            if (_lstWorkspaces.Count == 0)
            {
                _GuiInterface.Close();
            }
        }

        void AclFactory_ObjectsUpdated(List<Acl> arrObjects)
        {
            Workspace objWorkspace;
            foreach (Acl objAcl in arrObjects)
            {
                // One workspace may own several updated ACLs; after the first one adds it, the
                // Contains check skips it for the rest.
                objWorkspace = WorkspaceFactory.getByAcl(objAcl);
                // Adds only workspaces not yet listed that have a logged-on account and at least
                // one UPTODATE or WAITING_FOR_OWNER ACL.
                if (!_lstWorkspaces.Contains(objWorkspace) && AccountFactory.getAllLoggedOnAccountsByWorkspace(objWorkspace).Count > 0 &&
                    (AclFactory.getByStatusAndWorkspace(AclState.UPTODATE, objWorkspace).Count + AclFactory.getByStatusAndWorkspace(AclState.WAITING_FOR_OWNER, objWorkspace).Count > 0))
                {
                    AddWorkspace(objWorkspace);
                }
            }
        }

        void WorkspaceFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Removes each deleted workspace from the form by label and from the list, then closes the
        /// form if none remain.
        /// </summary>
        void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            foreach (Workspace objWs in arrObjects)
            {
                _GuiInterface.RemoveWorkspace(objWs.Label);
                _lstWorkspaces.Remove(objWs);
            }

            if (_lstWorkspaces.Count == 0)
            {
                _GuiInterface.Close();
            }
        }

        void _GuiInterface_load()
        {
            _lstWorkspaces = new List<Workspace>();
            List<Account> arrLoggedOnAccounts = AccountFactory.getLoggedOnAccounts();
            List<Workspace> arrWorkspaces;
            foreach (Account objAccount in arrLoggedOnAccounts)
            {
                arrWorkspaces = WorkspaceFactory.getInactiveOrSuspendedWorkspacesByAccount(objAccount);
                foreach (Workspace objWorkspace in arrWorkspaces)
                {
                    // Two logged-on accounts sharing a workspace would yield it twice, so Contains
                    // keeps one row per workspace.
                    if (!_lstWorkspaces.Contains(objWorkspace))
                    {
                        AddWorkspace(objWorkspace);
                    }
                }
            }

            // An empty list and a lack of free drive letters each only post a blocking message;
            // the form still receives the drive letters and the free space of the data directory.
            if (_lstWorkspaces.Count == 0)
            {
                _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVATEWORKSPACES_NO_WORKSPACES_COMPATIBLE_TO_LOGGEDON_ACCOUNTS, GUIKnightRiderType.BLOCKING);
            }

            List<String> arrDriveLetters = LocalReplicaTask.getInstance().getUnusedDriveLetters();
            if(arrDriveLetters.Count == 0) {
                _GuiInterface.SetMessage(GUIMessageCode.FORM_ACTIVATEWORKSPACES_NO_UNUSED_DRIVE_LETTERS, GUIKnightRiderType.BLOCKING);
            }
            _GuiInterface.SetUnusedDriveLetters(arrDriveLetters);
            _GuiInterface.SetAvailableDiskSpace(FileSystem.getAvailableSpace(Settings.DataDir));

            // Subscribed only after _lstWorkspaces exists, because every handler below reads it.
            WorkspaceFactory.ObjectsDeleted += new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.AllObjectsDeleted += new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            AclFactory.ObjectsUpdated += new Utilities.CachedFactory<Acl>.ObjectsUpdatedEventHandler(AclFactory_ObjectsUpdated);
            AccountFactory.ObjectsUpdated += new Utilities.CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            AccountFactory.ObjectsDeleted += new Utilities.CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.AllObjectsDeleted += new Utilities.CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
        }

        void _GuiInterface_closed(IForm sender)
        {
            // Each -= builds a new delegate, which still removes the subscription because
            // delegates compare equal by target and method.
            AccountFactory.ObjectsUpdated -= new Utilities.CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            AccountFactory.ObjectsDeleted -= new Utilities.CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.AllObjectsDeleted -= new Utilities.CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AclFactory.ObjectsUpdated -= new Utilities.CachedFactory<Acl>.ObjectsUpdatedEventHandler(AclFactory_ObjectsUpdated);
            WorkspaceFactory.ObjectsDeleted -= new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.AllObjectsDeleted -= new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.activateClicked -= new genericEventHandler<Dictionary<String, String>>(_GuiInterface_importClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Keys are workspace labels and values the drive letter chosen for each. On the first
        /// exception the error is reported and later workspaces are skipped, while those already
        /// done stay activated and the form stays open showing the error.
        /// </summary>
        void _GuiInterface_importClicked(Dictionary<String, String> pWorkspace_DriveLetter)
        {
            _blnImporting = true;

            _GuiInterface.SetMessage(GUIMessageCode.PLEASE_WAIT, GUIKnightRiderType.FORWARD);
            Workspace objWs;
            foreach (String strWorkspaceLabel in pWorkspace_DriveLetter.Keys)
            {
                objWs = WorkspaceFactory.getByLabel(strWorkspaceLabel);
                try
                {
                    ActivateWorkspace(objWs, pWorkspace_DriveLetter[strWorkspaceLabel]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.S_005_006_GENERAL_ERROR, "Workspace activation failed!", ex);
                    _GuiInterface.SetMessage(LogCode.S_005_006_GENERAL_ERROR, GUIKnightRiderType.BACKWARD);
                    return;
                }
            }
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        void btnCancel_Click()
        {
            _GuiInterface.Close();
        }
        #endregion
        
        /// <summary>
        /// Picks a path by ACL state. UPTODATE ACLs of logged-on accounts: activate with the first
        /// ACL's workspace key. Otherwise WAITING_FOR_OWNER ACLs of logged-on accounts: store the
        /// drive letter on the local replica if it changed, activate and open. Otherwise ACLs of
        /// logged-off accounts in either state: ask for that account's password, passing the drive
        /// letter along. With no ACL at all the workspace is set up on the drive letter and opened.
        /// </summary>
        protected virtual void ActivateWorkspace(Workspace pWs, String pDriveLetter)
        {
           List<Acl> arrAcls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.UPTODATE, pWs);
           if (arrAcls.Count > 0)
           {//waiting for initialisation
                this.AclTask.ActivateAcls(pWs, arrAcls[0].WorkspaceKey);
           } 
           else if ((arrAcls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.WAITING_FOR_OWNER, pWs)).Count > 0)
           {//device has been deactivated
               LocalReplica objLr = LocalReplicaFactory.getByWorkspace(pWs);
               // The factory update is skipped when the path already matches.
               if (objLr.PreferredPath != pDriveLetter)
               {
                   objLr.PreferredPath = pDriveLetter;
                   LocalReplicaFactory.Update(objLr);
               }
               this.AclTask.ActivateAcls(pWs, arrAcls[0].WorkspaceKey);
               this.WorkspaceTask.Open(pWs);
           } 
           else
           {
               arrAcls = AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.UPTODATE, pWs);
               arrAcls.AddRange(AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.WAITING_FOR_OWNER, pWs));
               if (arrAcls.Count > 0)
               {//acls available but account not logged on
                   Workspace tmpWs = WorkspaceFactory.getByAcl(arrAcls[0]);
                   Account tmpAcc = AccountFactory.GetObject(arrAcls[0].AccountID);
                   GUIManager.show(new RequestPasswordFormInfo(tmpAcc, tmpWs, pDriveLetter));
               } else{
                   WorkspaceTask.setup(pWs, pDriveLetter);
                   WorkspaceTask.Open(pWs);
               }
           }
        }

        /// <summary>
        /// Collects the inactive or suspended workspaces of all logged-on accounts without
        /// duplicates, removes rows no longer in that set, then adds the new ones through
        /// AddWorkspace.
        /// </summary>
        private void UpdateWorkspaceList()
        {
            List<Account> arrLoggedOnAccounts = AccountFactory.getLoggedOnAccounts();
            List<Workspace> lstTemp = new List<Workspace>();
            List<Workspace> arrTempWorkspaces;
            foreach (Account objAccount in arrLoggedOnAccounts)
            {
                arrTempWorkspaces = WorkspaceFactory.getInactiveOrSuspendedWorkspacesByAccount(objAccount);
                foreach (Workspace objTempWorkspace in arrTempWorkspaces)
                {
                    if (!lstTemp.Contains(objTempWorkspace))
                    {
                        lstTemp.Add(objTempWorkspace);
                    }
                }
            }
            // Walks backwards so removing an entry does not shift the indexes still to be visited.
            for (Int32 i = _lstWorkspaces.Count - 1; i >= 0; i--)
            {
                Workspace objWorkspace = _lstWorkspaces[i];
                if (!lstTemp.Contains(objWorkspace))
                {
                    _GuiInterface.RemoveWorkspace(objWorkspace.Label);
                    _lstWorkspaces.Remove(objWorkspace);
                }
            }

            foreach (Workspace objWorkspace in lstTemp)
            {
                if (!_lstWorkspaces.Contains(objWorkspace))
                {
                    AddWorkspace(objWorkspace);
                }
            }
        }

        /// <summary>
        /// The UPTODATE and WAITING_FOR_OWNER counts decide the row. Example: 1 and 0 gives the
        /// replica's preferred drive letter, inactive true, REACTIVATE_DEVICE and size 0; 0 and 2
        /// gives ACTIVATE_DEVICE with inactive false. With neither, the row gets no drive letter,
        /// STATUS_IMPORT and size -2, and the fileserver answer later sets the required space.
        /// </summary>
        private void AddWorkspace(Workspace objWorkspace)
        {
            Int32 waitingForInit = AclFactory.getByStatusAndWorkspace(AclState.UPTODATE, objWorkspace).Count;
            Int32 waitingForOwner = AclFactory.getByStatusAndWorkspace(AclState.WAITING_FOR_OWNER, objWorkspace).Count;
            GUIWorkspaceType guiWorkspaceType = objWorkspace.Type == WorkspaceType.DESKSHARE ? GUIWorkspaceType.DESKSHARE : GUIWorkspaceType.CONTAINER_AND_FILES;
            String strDriveLetter = null;
            Boolean blnInactive = false;
            Int64 lngSize = -2;
            GUIMessageCode msgCode = GUIMessageCode.STATUS_IMPORT;

            if (waitingForInit + waitingForOwner > 0)
            {//account(s) available
                LocalReplica objLr = LocalReplicaFactory.GetObject(objWorkspace.LocalReplicaID);
                strDriveLetter = objLr.PreferredPath;
                msgCode = GUIMessageCode.ACTIVATE_DEVICE;
                if (waitingForInit > 0)
                {
                    blnInactive = true;
                    msgCode = GUIMessageCode.REACTIVATE_DEVICE;
                }
                lngSize = 0;
            }
            else
            {// no account is waiting for actvition
                // Without a logged-on account no query is sent, and the row keeps size -2.
                Account objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(objWorkspace);
                if (objAccount != null)
                {
                    GetFileserverInfoApiTask objGetFileserverInfoTask = new GetFileserverInfoApiTask(objAccount, objWorkspace, true);
                    objGetFileserverInfoTask.OnApiMsgHandled += objGetFileserverInfoTask_OnApiMsgHandled;
                    objGetFileserverInfoTask.sendAsync();
                }
            }

            _GuiInterface.AddWorkspace(objWorkspace.Label, strDriveLetter, blnInactive, msgCode, guiWorkspaceType, lngSize);
            _lstWorkspaces.Add(objWorkspace);
        }

        /// <summary>
        /// Unhooks itself first so each task is handled once. On success each fileserver in the
        /// reply sets space under its own label; on failure the task's workspace gets -1.
        /// </summary>
        void objGetFileserverInfoTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetFileserverInfoApiResponse> e)
        {
            GetFileserverInfoApiTask objTask = (GetFileserverInfoApiTask)sender;
            objTask.OnApiMsgHandled -= objGetFileserverInfoTask_OnApiMsgHandled;

            if (!_blnImporting)
            {
                if (e.Response.Success)
                {
                    foreach (GetFileserverInfoApiResponse.FileserverElement objFileserver in e.Response.Fileservers)
                    {
                        _GuiInterface.SetRequiredDiskSpace(objFileserver.Label, objFileserver.Size);
                    }
                }
                else if(objTask.Workspace != null)
                {
                    _GuiInterface.SetRequiredDiskSpace(objTask.Workspace.Label, -1);
                }
            }
        }
    }
}
