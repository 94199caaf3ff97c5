/*
 * Controls a dialog that sends a PrideRia for one local file to a list of email recipients. On
 * load, the folder holding the file leads to a mounted LocalReplica, then to its Workspace, then
 * to the logged-on Account with the highest permissions for that workspace. An LS request is sent
 * for the file, and handlers are attached to the three factories so the dialog closes if any of
 * those objects is deleted or stops being mounted or logged on. OK validates the three objects and
 * the recipients, builds a workspace-relative path using forward slashes, and sends a
 * SendPrideRiaApiTask asynchronously. Its response either closes the dialog or shows the error.
 * The closed handler removes every handler added by initialise and load.
 */
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;
using System;
using System.Linq;
using BelnoZo.Business.API;
using System.IO;
using BelnoZo.Branding;
using BelnoZo.Business.API.ApiResponses;
using System.Collections.Generic;
using Utilities;
using DaldeNor;

namespace BelnoZo.Presentation
{
    public class PrideRiaController : BaseController<IPrideRia, PrideRiaFormInfo>
    {
        /// <summary>
        /// Holds the file's parent directory, not the file path. That directory is what locates the
        /// mounted replica.
        /// </summary>
        private string _strFileName;
        private string _strFilePath;
        private SendPrideRiaApiTask _objSendPrideRiaApiTask;
        /// <summary>
        /// The replica, workspace and account are resolved once in load and stay null when a lookup
        /// fails. The OK handler checks each one before sending.
        /// </summary>
        private LocalReplica _objLR;
        private Workspace _objWorkspace;
        protected Account _objAccount;

        public PrideRiaController(IPrideRia pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public PrideRiaController(IPrideRia pGuiInterface, PrideRiaFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// Only GUI events are attached here. The factory events are attached in load, and both
        /// sets are removed in the closed handler.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.load += GuiInterface_load;
            _GuiInterface.cancelClicked += btnCancel_Click;
            _GuiInterface.okClicked += btnOK_Click;
            _GuiInterface.closed += _GuiInterface_closed;
        }	
		
		private void Task_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<LSApiResponse> e)
        {
            if (e.Response.Success)
            {
                var lFile = e.Response.FileInfos.SingleOrDefault(f => f.Name == Path.GetFileName(MyFormInfo.FilePath));
            }			
        }

        void _GuiInterface_closed(IForm sender)
        {
            WorkspaceFactory.AllObjectsDeleted -= WorkspaceFactory_AllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted -= WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated -= WorkspaceFactory_ObjectsUpdated;

            LocalReplicaFactory.AllObjectsDeleted -= LocalReplicaFactory_AllObjectsDeleted;
            LocalReplicaFactory.ObjectsDeleted -= LocalReplicaFactory_ObjectsDeleted;
            LocalReplicaFactory.ObjectsUpdated -= LocalReplicaFactory_ObjectsUpdated;

            AccountFactory.AllObjectsDeleted -= AccountFactory_AllObjectsDeleted;
            AccountFactory.ObjectsDeleted -= AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated -= AccountFactory_ObjectsUpdated;

            _GuiInterface.load -= GuiInterface_load;
            _GuiInterface.cancelClicked -= btnCancel_Click;
            _GuiInterface.okClicked -= btnOK_Click;
            _GuiInterface.closed -= _GuiInterface_closed;
        }
        
        /// <summary>
        /// Closes the dialog when its replica is reported as no longer mounted.
        /// </summary>
        void LocalReplicaFactory_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objLR) && !arrObjects[i].Mounted)
                    _GuiInterface.Close();
        }

        void LocalReplicaFactory_ObjectsDeleted(List<LocalReplica> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objLR))
                    _GuiInterface.Close();
        }

        /// <summary>
        /// Closes without checking, because no replica can remain after all are deleted.
        /// </summary>
        void LocalReplicaFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Closes when the workspace's status moves away from Mounted.
        /// </summary>
        void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objWorkspace) && arrObjects[i].Status != Client.Vault.DriveState.Mounted)
                    _GuiInterface.Close();
        }

        void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objWorkspace))
                    _GuiInterface.Close();
        }

        void WorkspaceFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Closes when the chosen account is no longer logged on.
        /// </summary>
        void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objAccount) && arrObjects[i].LogonStatus != LogonStatus.LoggedOn)
                    _GuiInterface.Close();
        }

        void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
                if (arrObjects[i].Equals(_objAccount))
                    _GuiInterface.Close();
        }

        void AccountFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }
		
        void GuiInterface_load()
        {
            // Each lookup uses the result of the one before it: directory to replica, replica to
            // workspace, workspace to account.
            if (MyFormInfo != null)
            {
                _strFilePath = Directory.GetParent(MyFormInfo.FilePath).FullName;
                _strFileName = Path.GetFileName(MyFormInfo.FilePath);
                _objLR = LocalReplicaFactory.getMountedByCurrentPath(_strFilePath);
                _objWorkspace = WorkspaceFactory.getByLocalReplica(_objLR);
                _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_objWorkspace);

                if (_objLR != null && _objWorkspace != null && _objAccount != null)
                {
                    // With CurrentPath "C:\Drive" and FilePath "C:\Drive\Docs\a.txt", lPath
                    // becomes "\Docs\a.txt" and then "\Docs\". The request path is "\Docs\a.txt".
                    var lPath = MyFormInfo.FilePath.Substring(_objLR.CurrentPath.Length);
                    lPath = lPath.Replace(Path.GetFileName(lPath), string.Empty);

                    // The LS request is sent only when all three objects were found.
                    var lTask = ApiTaskFactory.getInstance().CreateLSApiTask(_objWorkspace, _objAccount, lPath + Path.GetFileName(MyFormInfo.FilePath));
                    lTask.OnApiMsgHandled += new BaseApiTask<LSApiResponse>.ApiMsgHandledEventHandler(Task_OnApiMsgHandled);
                    lTask.sendAsync();
                }
            }

            // The factory handlers are attached even when a lookup failed, so the closed handler
            // always has matching removals.
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;

            LocalReplicaFactory.AllObjectsDeleted += LocalReplicaFactory_AllObjectsDeleted;
            LocalReplicaFactory.ObjectsDeleted += LocalReplicaFactory_ObjectsDeleted;
            LocalReplicaFactory.ObjectsUpdated += LocalReplicaFactory_ObjectsUpdated;

            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;
            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;


            // Both the days and downloads fields start at 7. The days field is capped by
            // Settings.MaxExpiryDays.
            _GuiInterface.SetNumberOfDaysAvailable(7);
            _GuiInterface.SetNumberOfDownloads(7);

            _GuiInterface.SetMaxDaysAvailable(Settings.MaxExpiryDays);
            _GuiInterface.SetForcePrideRiaExpiry(Settings.ForcePrideRiaExpiry);

            _GuiInterface.SetAccessType("ReadOnly");

            // When expiry is forced, the expire checkbox starts checked.
            if (Settings.ForcePrideRiaExpiry)
            {
                _GuiInterface.SetExpireChecked(true);
            }

            if (MyFormInfo != null)
            {
                _GuiInterface.SetFileName(MyFormInfo.FilePath);

                // This early return leaves the error message shown and skips activate at the end.
                if (_objWorkspace == null)
                {
                    _GuiInterface.SetMessage(ErrorHandling.LogCode.Workspace_For_Replica_Not_Found, GUIKnightRiderType.Error);
                    return;
                }

                if (CurrentEnvironment.Platform == OSPlatform.WINDOWS)
                {
                    // On Windows the shown name becomes the workspace label plus the
                    // replica-relative path. A label "Team" with "\Docs\a.txt" shows
                    // "Team\Docs\a.txt".
                    _GuiInterface.SetFileName(_objWorkspace.Label + MyFormInfo.FilePath.Substring(_objLR.CurrentPath.Length));
                }

                if (_objAccount == null)
                {
                    _GuiInterface.SetMessage(ErrorHandling.LogCode.API_NO_ACCOUNT, GUIKnightRiderType.Error);
                    return;
                }
            }

            // Reached only when all lookups succeeded, or when there is no form info at all.
            _GuiInterface.activate();
        }

        void btnOK_Click()
        { 		
            // The same three objects as in load are checked again, because the send below uses all
            // of them.
            if (_objWorkspace == null)
            {
                _GuiInterface.SetMessage(ErrorHandling.LogCode.Workspace_For_Replica_Not_Found, GUIKnightRiderType.Error);
                return;
            }

            if (_objAccount == null)
            {
                _GuiInterface.SetMessage(ErrorHandling.LogCode.API_NO_ACCOUNT, GUIKnightRiderType.Error);
                return;
            }

            if (_objLR == null)
            {
                _GuiInterface.SetMessage(ErrorHandling.LogCode.Workspace_For_Replica_Not_Found, GUIKnightRiderType.Error);
                return;
            }

            // The sending message is shown first. Any validation failure below replaces it with an
            // error.
            _GuiInterface.SetMessage(GUIMessageCode.Sending_PrideRia, GUIKnightRiderType.Active);

            List<String> lToArr = new List<String>(_GuiInterface.GetTo().Replace(" ", "").Split(new char[] { ';', ',' }));
            lToArr.Remove(""); //So that if user mistakenly put trailing email separator, it will not affect the count!

            if (lToArr.Count == 0)
            {
                _GuiInterface.SetMessage(GUIMessageCode.No_Email, GUIKnightRiderType.Error);
                return;
            }

            bool b = true;
            for (int i = 0; i < lToArr.Count; i++)
            {
                if (string.IsNullOrEmpty(lToArr[i]))
                {
                    b = false;
                    break;
                }
            }

            if (!b)
            {
                _GuiInterface.SetMessage(GUIMessageCode.No_Email, GUIKnightRiderType.Error);
                return;
            }

            // Every address is validated, and the first invalid one stops the send.
            for (int i = 0; i < lToArr.Count; i++)
            {
                if (!EmailValidator.Validate(lToArr[i]))
                {
                    _GuiInterface.SetMessage(ErrorHandling.LogCode.Problems_Sync_Unsecure_Request, GUIKnightRiderType.Error);
                    return;
                }
            }

            // This is the same folder extraction as in load. "\Docs\Sub\a.txt" gives "\Docs\Sub\",
            // which then becomes "Docs/Sub/" after the leading separator is removed and slashes
            // are normalised.
            string relativepath = MyFormInfo.FilePath.Substring(_objLR.CurrentPath.Length);
            relativepath = relativepath.Replace(Path.GetFileName(relativepath), string.Empty);

            if (relativepath.StartsWith("/") || relativepath.StartsWith("\\"))
            {
                relativepath = relativepath.Substring(1);
			}

            // A file at the replica root leaves an empty string here, so the path sent is just the
            // file name.
            if (!String.IsNullOrEmpty(relativepath))
            {
                if (relativepath.EndsWith("\\")==false & relativepath.EndsWith("/") == false){
                    relativepath = relativepath + "\\";
                }
                relativepath = relativepath.ToString().Replace("\\", "/");
            }

            // -1 for downloads or days means no limit, and is used when the matching checkbox is
            // cleared.
            int lMaxDownloads = -1;
            if (_GuiInterface.GetMaxDownloadsChecked())
            {
                lMaxDownloads = _GuiInterface.GetNumberOfDownloads();
            }


            int lDays = -1;
            if (_GuiInterface.GetExpireChecked())
            {
                lDays = _GuiInterface.GetNumberOfDaysAvailable();
            }

            // The password stays empty unless password protection is checked.
            string lPassword = "";

            if (_GuiInterface.GetPasswordProtectChecked())
            {
                lPassword = _GuiInterface.GetPassword();
            }

            // The task is kept in a field so the response handler can detach itself from the same
            // instance.
            _objSendPrideRiaApiTask = new SendPrideRiaApiTask(_objAccount, _objWorkspace, relativepath + _strFileName, lToArr, lDays, lMaxDownloads, _GuiInterface.GetNotifyMe(), lPassword, _GuiInterface.GetMessage(),_GuiInterface.GetAccessType());
            _objSendPrideRiaApiTask.OnApiMsgHandled += new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(_objSendPrideRiaApiTask_OnApiMsgHandled);
            _objSendPrideRiaApiTask.sendAsync();
        }

        void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        void _objSendPrideRiaApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added before the send.
            _objSendPrideRiaApiTask.OnApiMsgHandled -= new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(_objSendPrideRiaApiTask_OnApiMsgHandled);

            // On failure the server's status and message are shown and the dialog stays open, so
            // OK can be pressed again.
            if (!e.Response.Success)
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error, e.Response.Message);
                return;
            }

            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }
        
    }
}
