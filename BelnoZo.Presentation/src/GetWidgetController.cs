/*
 * Drives a dialog that requests a widget for a chosen folder and then shows it. On load it
 * resolves three things in a fixed order: the local replica that holds the folder, that replica's
 * workspace, and a logged-on account with widget permissions for it. It stops with a message at
 * the first lookup that fails. It also listens to the workspace, local replica and account
 * factories, and closes the dialog when a resolved object is deleted or drops out of a usable
 * state. On OK it turns the folder into a replica-relative path and sends a WidgetApiTask
 * asynchronously; on a successful reply it opens a form with the returned widget URL and closes
 * itself.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using System.IO;
using BelnoZo.Business.API;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class GetWidgetController : BaseController<IGetWidget, BelnoZo.Presentation.FormInfo.GetWidgetFormInfo>
    {
        /// <summary>
        /// Last segment of FormInfo.FolderPath. OK appends it to the relative parent path to build
        /// the requested folder.
        /// </summary>
        private string _strFolderName;
        /// <summary>
        /// Parent directory of FormInfo.FolderPath, or FolderPath itself when it has no parent. OK
        /// cuts the replica's CurrentPath off its front.
        /// </summary>
        private string _strFolderPath;
        /// <summary>
        /// The most recent request sent from OK. Its completion handler reads this field to detach
        /// itself.
        /// </summary>
        private WidgetApiTask _objWidgetApiTask;
        /// <summary>
        /// Resolved in GuiInterface_load together with _objWorkspace and _objAccount. It stays null
        /// until then, or when resolution stops early, which is why OK checks all three before
        /// sending.
        /// </summary>
        private LocalReplica _objLR;
        private Workspace _objWorkspace;
        protected Account _objAccount;
        /// <summary>
        /// Widget size sent with the request and passed to the HTML form. Load sets 250 by 350, and
        /// OK only raises these values to the size read back from the form, never lowers them.
        /// </summary>
        private int _intWidth;
        private int _intHeight;


        public GetWidgetController(IGetWidget pGuiInterface) : base(pGuiInterface) { }

        public GetWidgetController(IGetWidget pGuiInterface, BelnoZo.Presentation.FormInfo.GetWidgetFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        /// <summary>
        /// Only the four form events are wired here. The factory events are attached later in
        /// GuiInterface_load, and _GuiInterface_closed removes all of them.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.load += new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked += new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Removes every handler that initialise and GuiInterface_load attached, so a closed form
        /// stops reacting to factory changes and form events. Removing with a fresh delegate works
        /// because delegates compare equal by target and method.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            WorkspaceFactory.AllObjectsDeleted -= new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted -= new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated -= new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            LocalReplicaFactory.AllObjectsDeleted -= new CachedFactory<LocalReplica>.AllObjectsDeletedEventHandler(LocalReplicaFactory_AllObjectsDeleted);
            LocalReplicaFactory.ObjectsDeleted -= new CachedFactory<LocalReplica>.ObjectsDeletedEventHandler(LocalReplicaFactory_ObjectsDeleted);
            LocalReplicaFactory.ObjectsUpdated -= new CachedFactory<LocalReplica>.ObjectsUpdatedEventHandler(LocalReplicaFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted -= new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted -= new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated -= new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            _GuiInterface.load -= new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.okClicked -= new ClickEventHandler(btnOK_Click);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);


        }

        /// <summary>
        /// Closes the form when the replica it depends on reports Mounted false. Updates to other
        /// replicas are ignored.
        /// </summary>
        private void LocalReplicaFactory_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objLR) && arrObjects[i].Mounted == false)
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
        /// Any bulk deletion closes the form, without checking whether the tracked object was among
        /// the deleted ones; the workspace and account variants below do the same.
        /// </summary>
        private void LocalReplicaFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Closes the form when its workspace reports Initialized false.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objWorkspace) && arrObjects[i].Initialized == false)
                {
                    _GuiInterface.Close();
                }
            }
        }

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
        /// Closes the form when the tracked account has any LogonStatus other than LOGGED_ON.
        /// </summary>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objAccount) && arrObjects[i].LogonStatus != LogonStatus.LOGGED_ON)
                {
                    _GuiInterface.Close();
                }
            }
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
        /// Factory handlers are attached first, so they are live even when resolution below stops
        /// early.
        /// </summary>
        private void GuiInterface_load()
        {
            WorkspaceFactory.AllObjectsDeleted += new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted += new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated += new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            LocalReplicaFactory.AllObjectsDeleted += new CachedFactory<LocalReplica>.AllObjectsDeletedEventHandler(LocalReplicaFactory_AllObjectsDeleted);
            LocalReplicaFactory.ObjectsDeleted += new CachedFactory<LocalReplica>.ObjectsDeletedEventHandler(LocalReplicaFactory_ObjectsDeleted);
            LocalReplicaFactory.ObjectsUpdated += new CachedFactory<LocalReplica>.ObjectsUpdatedEventHandler(LocalReplicaFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted += new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted += new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated += new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            // With no FormInfo nothing is resolved but the form is still activated. OK then stops
            // at the null workspace check with LOCAL_REPLICA_NOT_FOUND.
            if ( _FormInfo != null)
            {
                
                System.IO.DirectoryInfo objParent = System.IO.Directory.GetParent(_FormInfo.FolderPath);
                // Example: FolderPath "D:\Data\Reports" gives _strFolderPath "D:\Data",
                // _strFolderName "Reports" and pathRoot "D:\".
                _strFolderPath = objParent != null ? objParent.FullName : _FormInfo.FolderPath;
                _strFolderName = System.IO.Path.GetFileName(_FormInfo.FolderPath);
                string pathRoot = Path.GetPathRoot(_strFolderPath);
                // A missing or "/" root cannot pick a replica by root, so every mounted replica is
                // scanned and the first whose CurrentPath plus a separator prefixes FolderPath,
                // ignoring case, is taken. Example: "/home/u/lr/docs/Reports" matches CurrentPath
                // "/home/u/lr". The appended separator keeps "/home/u/lr2/x" from matching it.
                if (string.IsNullOrEmpty(pathRoot) || pathRoot == "/")
                {
                    List<LocalReplica> arrLRs = LocalReplicaFactory.GetAll();
                    for (int i = 0; i < arrLRs.Count; i++)
                    {
                        if (arrLRs[i].Mounted && !string.IsNullOrEmpty(arrLRs[i].CurrentPath) && _FormInfo.FolderPath.StartsWith(arrLRs[i].CurrentPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        {
                            _objLR = arrLRs[i];
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise the replica is looked up by the drive-style root alone, such as
                    // "D:\".
                    _objLR = LocalReplicaFactory.getMountedByCurrentPath(pathRoot);
                }
                // Each failed lookup returns before the activate() call at the end, so that call
                // is skipped and only the message is set.
                if (_objLR == null)
                {
                    _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_NOT_FOUND, GUIKnightRiderType.None);
                    return;
                }

                _objWorkspace = WorkspaceFactory.getByLocalReplica(_objLR);
                if (_objWorkspace == null)
                {
                    _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_NOT_FOUND, GUIKnightRiderType.None);
                    return;
                }

                if (_objWorkspace.Type != WorkspaceType.On)
                {
                    _GuiInterface.SetMessage(LogCode.WORKSPACE_TYPE_OFF, GUIKnightRiderType.None);
                    return;
                }

                _objAccount = AccountFactory.getLoggedOnWithWidgetPermissionsForWorkspace(_objWorkspace);
                if (_objAccount == null)
                {
                    _GuiInterface.SetMessage(LogCode.ACCOUNT_NOT_FOUND, GUIKnightRiderType.None);
                    return;
                }

                // Upload starts disabled and the default size is written to the form; OK reads the
                // size back later.
                _GuiInterface.SetAllowUpload(false);
                _intWidth = 250;
                _intHeight = 350;
                _GuiInterface.SetHeight(_intHeight);
                _GuiInterface.SetWidth(_intWidth);
            }
            _GuiInterface.activate();
        }

        /// <summary>
        /// Rechecks everything GuiInterface_load resolved, because load may have stopped early or
        /// had no FormInfo. The working indicator starts first, and each failure replaces it with a
        /// message.
        /// </summary>
        private void btnOK_Click()
        {
            _GuiInterface.SetMessage(GUIMessageCode.WORKING, GUIKnightRiderType.Start);
            if (_objWorkspace == null)
            {
                _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_NOT_FOUND, GUIKnightRiderType.None);
                return;
            }

            if (_objWorkspace.Type != WorkspaceType.On)
            {
                _GuiInterface.SetMessage(LogCode.WORKSPACE_TYPE_OFF, GUIKnightRiderType.None);
                return;
            }
            if (_objAccount == null)
            {
                _GuiInterface.SetMessage(LogCode.ACCOUNT_NOT_FOUND, GUIKnightRiderType.None);
                return;
            }

            if (_objLR == null)
            {
                _GuiInterface.SetMessage(LogCode.LOCAL_REPLICA_NOT_FOUND, GUIKnightRiderType.None);
                return;
            }

            // Makes the parent folder relative to the replica root, which assumes _strFolderPath
            // begins with _objLR.CurrentPath. Example: "D:\Data" with CurrentPath "D:\" (length 3)
            // leaves "Data".
            string strFolderPath = _strFolderPath.Substring(_objLR.CurrentPath.Length);
            if (strFolderPath.StartsWith("/") || strFolderPath.StartsWith("\\"))
            {
                strFolderPath = strFolderPath.Substring(1);
            }

            // A non-empty path gets a trailing separator and forward slashes, so "Data" becomes
            // "Data/" and the request path becomes "Data/Reports". When the parent is the replica
            // root the path stays empty and only "Reports" is sent.
            if (!string.IsNullOrEmpty(strFolderPath))
            {
                if (strFolderPath.EndsWith("\\") == false && strFolderPath.EndsWith("/") == false)
                {
                    strFolderPath += "\\";
                }
                strFolderPath = strFolderPath.Replace("\\", "/");
            }

            // Keeps the larger of the default and the form's current size, so a form smaller than
            // 250 by 350 still sends 250 by 350.
            int intWidth = _GuiInterface.GetWidth();
            if (intWidth > _intWidth)
            {
                _intWidth = intWidth;
            }
            int intHeight = _GuiInterface.GetHeight();
            if (intHeight > _intHeight)
            {
                _intHeight = intHeight;
            }

            // The view is sent as its ToString() text. The reply arrives later through
            // _objWidgetApiTask_OnApiMsgHandled.
            _objWidgetApiTask = new WidgetApiTask(_objAccount, _objWorkspace, strFolderPath + _strFolderName, _GuiInterface.GetWebsite(), _GuiInterface.GetTitle(), _GuiInterface.GetView().ToString(), _intWidth, _intHeight, _GuiInterface.GetShowDate(), _GuiInterface.GetShowSize(), _GuiInterface.GetAllowUpload());
            _objWidgetApiTask.OnApiMsgHandled += new BaseApiTask<GetWidgetApiResponse>.ApiMsgHandledEventHandler(_objWidgetApiTask_OnApiMsgHandled);
            _objWidgetApiTask.sendAsync();
        }

        private void btnCancel_Click()
        {
            _GuiInterface.ClearMessage();
            _GuiInterface.Close();
        }

        /// <summary>
        /// Detaches itself first, so each task reports to this controller only once.
        /// </summary>
        private void _objWidgetApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetWidgetApiResponse> e)
        {
            _objWidgetApiTask.OnApiMsgHandled -= new BaseApiTask<GetWidgetApiResponse>.ApiMsgHandledEventHandler(_objWidgetApiTask_OnApiMsgHandled);
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                GUIManager.show(new BelnoZo.Presentation.FormInfo.WidgetHTMLFormInfo(e.Response.WidgetUrl, _intWidth, _intHeight));
                _GuiInterface.Close();
            }
            else
            {
                // The numeric status is cast to ApiStatusCode, and the enum member's name is the
                // key for the localized text shown beside it.
                ApiStatusCode asCode = (ApiStatusCode)e.Response.Status;
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.None, Interfaces.Properties.LocalizedStrings.getString(asCode.ToString()));
            }
        }
    }
}
