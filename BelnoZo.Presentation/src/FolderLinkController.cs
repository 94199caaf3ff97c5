/*
 * Drives a dialog that emails recipients a link to a folder inside a mounted local replica.
 * initialise hooks the form's load, OK, cancel and close events. The load handler subscribes to
 * the static factory events, fills in defaults, and resolves the replica, then its workspace, then
 * a logged-on account, storing each in fields that the other handlers read. The OK handler
 * validates the recipients, builds a replica-relative path and starts an asynchronous
 * SendFolderLinkApiTask, whose completion handler closes the form or shows the failure. The
 * factory handlers close the form when the replica, workspace or account disappears or the account
 * can no longer create the link, and the close handler removes the factory and form subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BelnoZo.Business;

using Logging;

using BelnoZo.Presentation.Interfaces;
using ErrorHandling;

using BelnoZo.Business.API;

using DaldeNor;

namespace BelnoZo.Presentation
{
    public class FolderLinkController : BaseController<IFolderLink, FormInfo.FolderLinkFormInfo>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(FolderLinkController));

        /// <summary>
        /// Set in load: the name is the last component of FolderPath, and the path is its parent
        /// directory, or FolderPath itself when it has no parent. The OK handler joins the two into
        /// the link path.
        /// </summary>
        private string _strFolderName;
        private string _strFolderPath;

        /// <summary>
        /// Kept in a field so the completion handler can unsubscribe from the same task instance.
        /// </summary>
        private SendFolderLinkApiTask _objSendFolderLinkApiTask;
        /// <summary>
        /// Resolved in this order in load. When a lookup fails, load returns, so every later field
        /// stays null; the handlers null-check for that.
        /// </summary>
        private LocalReplica _objLR;
        private Workspace _objWorkspace;

        protected Account _objAccount;

        public FolderLinkController(IFolderLink pGuiInterface) : base(pGuiInterface) { }

        public FolderLinkController(IFolderLink pGuiInterface, FormInfo.FolderLinkFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        /// <summary>
        /// Only the form events are wired here. Factory subscriptions are added when the form
        /// loads.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.load += new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        //release all registrations that were not done by events close to that event

        private void _GuiInterface_closed(IForm sender)
        {
            // These static factory events hold a reference to this controller. Removing the
            // handlers stops a closed form from reacting and lets the controller be collected.
            WorkspaceFactory.AllObjectsDeleted -= WorkspaceFactory_AllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted -= WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated -= WorkspaceFactory_ObjectsUpdated;

            LocalReplicaFactory.AllObjectsDeleted -= LocalReplicaFactory_AllObjectsDeleted;
            LocalReplicaFactory.ObjectsDeleted -= LocalReplicaFactory_ObjectsDeleted;
            LocalReplicaFactory.ObjectsUpdated -= LocalReplicaFactory_ObjectsUpdated;

            PermissionFactory.AllObjectsDeleted -= PermissionFactory_AllObjectsDeleted;
            PermissionFactory.ObjectsUpdated -= PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted -= PermissionFactory_ObjectsDeleted;
            
            AccountFactory.AllObjectsDeleted -= AccountFactory_AllObjectsDeleted;
            AccountFactory.ObjectsDeleted -= AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated -= AccountFactory_ObjectsUpdated;

            // Removing a newly created delegate works because delegate removal matches on target
            // and method, not on the delegate instance.
            _GuiInterface.load -= new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        //BUSINESS EVENTS

        private void LocalReplicaFactory_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
            // Closes the form when the replica the link is built on is still present but no longer
            // mounted.
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objLR) && !arrObjects[i].Mounted)
                {
                    _GuiInterface.Close();
                }
            }
        }

        private void LocalReplicaFactory_ObjectsDeleted(List<LocalReplica> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objLR))
                {
                    _GuiInterface.Close();
                }
            }
        }

        /// <summary>
        /// Clearing all replicas closes the form without checking which replica it used.
        /// </summary>
        private void LocalReplicaFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            // Re-checks the account's right to create the link whenever the tracked workspace
            // changes. _objWorkspace is only set after _objLR was found, so _objLR is non-null
            // inside this check.
            if (_objWorkspace != null && arrObjects.Any(w => w.ID == _objWorkspace.ID))
            {
                // Strips the replica root from the selected folder. For example, CurrentPath
                // /r/rep and FolderPath /r/rep/Docs give /Docs, and on Windows the leading / is
                // then dropped, giving Docs. String.Remove throws if CurrentPath is longer than
                // FolderPath.
                var strPath = MyFormInfo.FolderPath.Remove(0, _objLR.CurrentPath.Length);
                if (CurrentEnvironment.Platform == OSPlatform.Windows && strPath.StartsWith("/"))
                    strPath = strPath.Remove(0, 1);

                if (!AccountTask.getInstance().canCreateFolderLinkOnWorkspace(_objAccount, _objWorkspace, strPath))
                    _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Closes the form when the tracked workspace is in the deleted batch.
        /// </summary>
        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objWorkspace))
                {
                    _GuiInterface.Close();
                }
            }
        }

        private void WorkspaceFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// A change to any account, not only _objAccount, re-runs the permission check. The _objLR
        /// guard skips it when load stopped before finding the replica.
        /// </summary>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            if (_objLR == null)
                return;
            var strPath = MyFormInfo.FolderPath.Remove(0, _objLR.CurrentPath.Length);

            if (CurrentEnvironment.Platform == OSPlatform.Windows && strPath.StartsWith("/"))
                strPath = strPath.Remove(0, 1);

            if (!AccountTask.getInstance().canCreateFolderLinkOnWorkspace(_objAccount, _objWorkspace, strPath))
                _GuiInterface.Close();
        }

        private void AccountFactory_ObjectsDeleted(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objAccount))
                {
                    _GuiInterface.Close();
                }
            }
        }

        private void AccountFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Permission changes and deletions re-run the same path derivation and permission check as
        /// the account handler.
        /// </summary>
        private void PermissionFactory_ObjectsUpdated(List<Permission> arrObjects)
        {
            if (_objLR == null)
                return;
            var strPath = MyFormInfo.FolderPath.Remove(0, _objLR.CurrentPath.Length);

            if (CurrentEnvironment.Platform == OSPlatform.Windows && strPath.StartsWith("/"))
                strPath = strPath.Remove(0, 1);

            if (!AccountTask.getInstance().canCreateFolderLinkOnWorkspace(_objAccount, _objWorkspace, strPath))
                _GuiInterface.Close();
        }

        private void PermissionFactory_ObjectsDeleted(List<Permission> arrObjects)
        {
            if (_objLR == null)
                return;
            var strPath = MyFormInfo.FolderPath.Remove(0, _objLR.CurrentPath.Length);
            if (CurrentEnvironment.Platform == OSPlatform.Windows && strPath.StartsWith("/"))
                strPath = strPath.Remove(0, 1);

            if (!AccountTask.getInstance().canCreateFolderLinkOnWorkspace(_objAccount, _objWorkspace, strPath))
                _GuiInterface.Close();
        }

        private void PermissionFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        //GUI EVENTS

        private void GuiInterface_load()
        {
            // Each subscription here is paired with a removal in the close handler.
            WorkspaceFactory.AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;

            LocalReplicaFactory.AllObjectsDeleted += LocalReplicaFactory_AllObjectsDeleted;
            LocalReplicaFactory.ObjectsDeleted += LocalReplicaFactory_ObjectsDeleted;
            LocalReplicaFactory.ObjectsUpdated += LocalReplicaFactory_ObjectsUpdated;

            PermissionFactory.AllObjectsDeleted += PermissionFactory_AllObjectsDeleted;
            PermissionFactory.ObjectsUpdated += PermissionFactory_ObjectsUpdated;
            PermissionFactory.ObjectsDeleted += PermissionFactory_ObjectsDeleted;

            AccountFactory.AllObjectsDeleted += AccountFactory_AllObjectsDeleted;
            AccountFactory.ObjectsDeleted += AccountFactory_ObjectsDeleted;
            AccountFactory.ObjectsUpdated += AccountFactory_ObjectsUpdated;

            // A forced expiry is passed to the form and pre-ticks the expire box. The box is set
            // again below when form info is present.
            _GuiInterface.SetForceFolderLinkExpiry(Settings.ForceFolderLinkExpiry);
            if(Settings.ForceFolderLinkExpiry)
            {
                _GuiInterface.SetExpireChecked(true);
            }

            // Without form info no fields are filled and no replica is resolved, so OK reports a
            // missing workspace.
            if (MyFormInfo != null)
            {

                _GuiInterface.SetFolderName(MyFormInfo.FolderPath);
                _GuiInterface.SetNumberOfDaysAvailable(7); // 7 days by default
                _GuiInterface.SetNumberOfDownloads(7); // 7 downloads by default
                _GuiInterface.SetMaxDaysAvailable(Settings.MaxExpiryDays);
                _GuiInterface.SetNotifyMe(false);
                _GuiInterface.SetExpireChecked(Settings.ForceFolderLinkExpiry);
                _GuiInterface.SetMaxDownloadsChecked(false);
                _GuiInterface.SetPasswordProtectChecked(false);
                _GuiInterface.SetAllowChangesChecked(false);

                // Example: FolderPath C:\R\Docs\Plans gives the parent C:\R\Docs and the name
                // Plans. The replica is looked up by the parent, not by the selected folder.
                DirectoryInfo objParent = Directory.GetParent(MyFormInfo.FolderPath);
                _strFolderPath = objParent != null ? objParent.FullName : MyFormInfo.FolderPath;
                _strFolderName = Path.GetFileName(MyFormInfo.FolderPath);

                _objLR = LocalReplicaFactory.getMountedByCurrentPath(_strFolderPath);
                if (_objLR == null)
                {
                    // Each failed lookup shows its message and returns, which also skips activate
                    // at the end of this method.
                    _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_WORKSPACE, GUIKnightRiderType.Down);
                    return;
                }

                _objWorkspace = WorkspaceFactory.getByLocalReplica(_objLR);
                if (_objWorkspace == null)
                {
                    _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_WORKSPACE, GUIKnightRiderType.Down);
                    return;
                }

                if (CurrentEnvironment.Platform == OSPlatform.Windows)
                {
                    // On Windows the displayed name replaces the replica root with the workspace
                    // label. For example, label Team and remainder \Docs\Plans show
                    // Team\Docs\Plans.
                    _GuiInterface.SetFolderName(_objWorkspace.Label + MyFormInfo.FolderPath.Substring(_objLR.CurrentPath.Length));
                }

                var strPath = MyFormInfo.FolderPath.Remove(0, _objLR.CurrentPath.Length);
                if (CurrentEnvironment.Platform == OSPlatform.Windows && strPath.StartsWith("/"))
                    strPath = strPath.Remove(0, 1);

                // First looks for an account with folder-link permission on the relative path,
                // then falls back to one matched with an empty path.
                _objAccount = AccountFactory.getLoggedOnWithFolderLinkPermissionsForWorkspace(_objWorkspace, strPath) 
                    ?? AccountFactory.getLoggedOnWithFolderLinkPermissionsForWorkspace(_objWorkspace, ""); 
                if (_objAccount == null)
                {
                    _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_ACCOUNT, GUIKnightRiderType.Down);
                    return;
                }

                // Write access is offered only for READ_WRITE; any other access type leaves the
                // form's default.
                if(PermissionFactory.getPermissionForAccountAndWorkspace(_objAccount, _objWorkspace, strPath).AccessType == WorkspaceAccessType.READ_WRITE)
                {
                    _GuiInterface.SetHasWriteAccess(true);
                }
            }
            _GuiInterface.activate();
        }


        private void btnOK_Click()
        {
            // These checks repeat load's failures. The replica check comes last, although load
            // never sets the workspace without it.
            if (_objWorkspace == null)
            {
                _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_WORKSPACE, GUIKnightRiderType.Down);
                return;
            }

            if (_objAccount == null)
            {
                _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_ACCOUNT, GUIKnightRiderType.Down);
                return;
            }

            if (_objLR == null)
            {
                _GuiInterface.SetMessage(LogCode.ACCOUNT_UNABLE_TO_CREATE_FOLDER_LINK_ON_WORKSPACE_CANNOT_FIND_WORKSPACE, GUIKnightRiderType.Down);
                return;
            }

            // The waiting message goes up before validation, and any validation failure replaces
            // it.
            _GuiInterface.SetMessage(GUIMessageCode.WAITING, GUIKnightRiderType.Stop);
            // Spaces are removed, and either ; or , separates addresses. List.Remove drops only
            // the first empty entry, so "a@x;" passes. "a@x;;" splits into a@x, "" and "", and the
            // empty entry left over is rejected below.
            List<string> arrEmails = new List<string>(_GuiInterface.GetTo().Replace(" ", "").Split(new char[] { ';', ',' }));
            arrEmails.Remove("");
            if (arrEmails.Count == 0)
            {
                _GuiInterface.SetMessage(GUIMessageCode.INVALID_RECIPIENT_EMAIL, GUIKnightRiderType.Down);
                return;
            }
            else
            {
                // bInvalid stays true while no empty entry is found. Once it turns false, the
                // invalid-recipient message is shown and nothing is sent.
                bool bInvalid = true;
                for (int i = 0; i < arrEmails.Count; i++)
                {
                    if (string.IsNullOrEmpty(arrEmails[i]))
                    {
                        bInvalid = false;
                        break;
                    }
                }

                if (!bInvalid)
                {
                    _GuiInterface.SetMessage(GUIMessageCode.INVALID_RECIPIENT_EMAIL, GUIKnightRiderType.Down);
                    return;
                }
                else
                {
                    // The first address that EmailValidator rejects stops the send with the
                    // bad-format message.
                    for (int i = 0; i < arrEmails.Count; i++)
                    {
                        if (!EmailValidator.Validate(arrEmails[i]))
                        {
                            _GuiInterface.SetMessage(LogCode.SHARED_BAD_EMAIL_FORMAT, GUIKnightRiderType.Down);
                            return;
                        }
                    }
                }
            }


            // Builds the parent folder's path relative to the replica, in / form with a trailing
            // /. For example, a remainder of Docs\Sub becomes Docs/Sub/, and joined with Plans it
            // becomes Docs/Sub/Plans. A folder directly under the replica root leaves this empty,
            // so only the folder name is sent.
            string strFolderPath = _strFolderPath.Substring(_objLR.CurrentPath.Length);
            if (strFolderPath.StartsWith("/"))
                strFolderPath = strFolderPath.Substring(1);

            if (!string.IsNullOrEmpty(strFolderPath))
            {
                if (!strFolderPath.EndsWith("\\") && !strFolderPath.EndsWith("/"))
                {
                    strFolderPath += "\\";
                }
                strFolderPath = strFolderPath.Replace("\\", "/");
            }

            // -1 stands for an unticked option, here and for expiry below. The form's counts are
            // read only when the box is ticked.
            int nMaxDownloads = -1;
            if (_GuiInterface.GetMaxDownloadsChecked())
            {
                nMaxDownloads = _GuiInterface.GetNumberOfDownloads();
            }

            // An empty password is sent when protection is unticked.
            string strPassword = "";
            if (_GuiInterface.GetPasswordProtectChecked())
            {
                strPassword = _GuiInterface.GetPassword();
            }

            int nDaysAvailable = -1;
            if (_GuiInterface.GetExpireChecked())
            {
                nDaysAvailable = _GuiInterface.GetNumberOfDaysAvailable();
            }

            _objSendFolderLinkApiTask = new SendFolderLinkApiTask(_objAccount, _objWorkspace, strFolderPath + _strFolderName, arrEmails, nDaysAvailable, nMaxDownloads, _GuiInterface.GetNotifyMe(), strPassword, _GuiInterface.GetMessage(), _GuiInterface.GetAllowChangesChecked());
            // The handler is attached before sendAsync so it is in place when the response
            // arrives.
            _objSendFolderLinkApiTask.OnApiMsgHandled += new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(_objSendFolderLinkApiTask_OnApiMsgHandled);
            _objSendFolderLinkApiTask.sendAsync();
        }

        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        //API EVENTS

        private void _objSendFolderLinkApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            // Detaches first so the finished task holds no reference to the controller. Another OK
            // click creates a new task.
            _objSendFolderLinkApiTask.OnApiMsgHandled -= new BaseApiTask<BaseApiResponse>.ApiMsgHandledEventHandler(_objSendFolderLinkApiTask_OnApiMsgHandled);
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
            {
                // The numeric status is cast to ApiStatusCode so that its enum name can key the
                // localized error text. A status with no named member formats as its number.
                ApiStatusCode intStatusCode = (ApiStatusCode)e.Response.Status;
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Down, Interfaces.Properties.LocalizedStrings.getString(intStatusCode.ToString()));
            }
        }
    }
}
