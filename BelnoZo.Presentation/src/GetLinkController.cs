/*
 * Drives a dialog that makes a shareable link for a file or folder inside a mounted local replica
 * and puts that link on the clipboard. On load, the controller finds the replica, workspace and
 * logged-on account that hold the path, and shows an error message if any of them is missing. It
 * then subscribes to the workspace, replica and account caches so that deletion, unmounting, a
 * workspace leaving Running or a logout closes the dialog. The copy action turns the path into a
 * replica-relative, forward-slash path and sends a folder-link or file-link API task
 * asynchronously; the task's response handler copies the link and closes, or shows the error.
 * Closing the form removes the factory and GUI subscriptions added in initialise and on load.
 */
using System;
using System.IO;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using DaldeNor;
using System.Collections.Generic;
using Client.Vault;
using Utilities;
using ErrorHandling;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Controller for Get Link Dialog
    /// </summary>
    public class GetLinkController : BaseController<IGetLink, GetLinkFormInfo>
    {
        /// <summary>
        /// Last path segment of the target; it is appended to the relative parent path when a link
        /// is requested.
        /// </summary>
        private string _strName;
        /// <summary>
        /// Parent directory of the target, or the path itself when it has no parent; its part after
        /// the replica's CurrentPath becomes the relative folder sent to the API.
        /// </summary>
        private string _strPath;
        /// <summary>
        /// Mounted replica holding the target; the cache handlers match it with Equals, and its
        /// CurrentPath length is cut off the front of paths.
        /// </summary>
        private LocalReplica _objLR;
        private Workspace _objWorkspace;
        /// <summary>
        /// Account used for the API calls: the logged-on account with the highest permissions for
        /// the workspace.
        /// </summary>
        protected Account _objAccount;
        /// <summary>
        /// Kept in fields so each response handler can detach itself from the task that raised it.
        /// </summary>
        private GetPrideRiaApiTask _objGetPrideRiaApiTask;
        private GetFolderLinkApiTask _objGetFolderLinkApiTask;

        #region constructors

        public GetLinkController(IGetLink pGuiInterface) : base(pGuiInterface)
        {
        }

        public GetLinkController(IGetLink pGuiInterface,GetLinkFormInfo pFormInfo) : base(pGuiInterface,pFormInfo)
        {
        }

        #endregion

        #region init and destroy

        /// <summary>
        /// Only GUI events are hooked here; the cache events are hooked in the load handler, so
        /// cache changes made before the dialog loads are not seen.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.load += new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked += new genericEventHandler(btnCancel_Click);
            _GuiInterface.copyToClipboardClicked += new genericEventHandler<int, int, bool, string,string, bool>(_GuiInterface_copyToClipboardClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        /// <summary>
        /// Removing handlers through new delegate instances works because delegate removal matches
        /// on target and method; removing a handler that was never added does nothing.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            WorkspaceFactory.AllObjectsDeleted -= new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted -= new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated -= new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            LocalReplicaFactory.AllObjectsDeleted -= new CachedFactory<LocalReplica>.AllObjectsDeletedEventHandler(LocalReplicaFactory_AllObjectsDeleted);
            LocalReplicaFactory.ObjectsDeleted -= new CachedFactory<LocalReplica>.ObjectsDeletedEventHandler(LocalReplicaFactory_ObjectsDeleted);
            LocalReplicaFactory.ObjectsUpdated -= new CachedFactory<LocalReplica>.ObjectsUpdatedEventHandler(LocalReplicaFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted -= new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted -= new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated -= new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            _GuiInterface.load -= new LoadEventHandler(GuiInterface_load);
            _GuiInterface.cancelClicked -= new genericEventHandler(btnCancel_Click);
            _GuiInterface.copyToClipboardClicked -= new genericEventHandler<int, int, bool, string, string, bool>(_GuiInterface_copyToClipboardClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }
        #endregion

        /// <summary>
        /// Closes the dialog when the watched replica is reported as no longer mounted.
        /// </summary>
        private void LocalReplicaFactory_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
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
        /// Clearing the whole cache means the replica is gone too, so no match check is needed.
        /// </summary>
        private void LocalReplicaFactory_AllObjectsDeleted()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Closes once the workspace's status is anything other than DriveState.Running.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objWorkspace) && arrObjects[i].Status != DriveState.Running)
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
        /// Closes once the account's LogonStatus is anything other than LoggedOn, since link
        /// requests use that account.
        /// </summary>
        private void AccountFactory_ObjectsUpdated(List<Account> arrObjects)
        {
            for (int i = 0; i < arrObjects.Count; i++)
            {
                if (arrObjects[i].Equals(_objAccount) && arrObjects[i].LogonStatus != LogonStatus.LoggedOn)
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
        /// Resolves the target's context, subscribes to the caches, and activates the dialog only
        /// if replica, workspace and account are all found.
        /// </summary>
        private void GuiInterface_load()
        {
            if (MyFormInfo != null)
            {
               // This block runs only when the path names an existing file. It starts an LS task
               // with the path relative to the replica, e.g. "D:\Rep\docs\a.txt" under CurrentPath
               // "D:\Rep" gives "\docs\a.txt".
               if (File.Exists(MyFormInfo.Path) || File.Exists(MyFormInfo.NotNormalPath))
                {
                    string lPath = Directory.GetParent(MyFormInfo.Path).FullName;
                    string fileName = Path.GetFileName(MyFormInfo.Path);
                    _objLR = LocalReplicaFactory.getMountedByCurrentPath(lPath);
                    _objWorkspace = WorkspaceFactory.getByLocalReplica(_objLR);
                    _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_objWorkspace);
                    if (_objWorkspace != null)
                    {
                        if (_objWorkspace != null)
                        {
                            ApiTaskFactory.getInstance().CreateLSApiTask(_objWorkspace, _objAccount, MyFormInfo.Path.Remove(0, _objLR.CurrentPath.Length)).sendAsync();
                        }
                    }
                }
            }
            // Subscriptions are added before the checks below, so the cache handlers are live even
            // when an early return leaves the dialog showing an error.
            WorkspaceFactory.AllObjectsDeleted += new CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
            WorkspaceFactory.ObjectsDeleted += new CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            WorkspaceFactory.ObjectsUpdated += new CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
            LocalReplicaFactory.AllObjectsDeleted += new CachedFactory<LocalReplica>.AllObjectsDeletedEventHandler(LocalReplicaFactory_AllObjectsDeleted);
            LocalReplicaFactory.ObjectsDeleted += new CachedFactory<LocalReplica>.ObjectsDeletedEventHandler(LocalReplicaFactory_ObjectsDeleted);
            LocalReplicaFactory.ObjectsUpdated += new CachedFactory<LocalReplica>.ObjectsUpdatedEventHandler(LocalReplicaFactory_ObjectsUpdated);
            AccountFactory.AllObjectsDeleted += new CachedFactory<Account>.AllObjectsDeletedEventHandler(AccountFactory_AllObjectsDeleted);
            AccountFactory.ObjectsDeleted += new CachedFactory<Account>.ObjectsDeletedEventHandler(AccountFactory_ObjectsDeleted);
            AccountFactory.ObjectsUpdated += new CachedFactory<Account>.ObjectsUpdatedEventHandler(AccountFactory_ObjectsUpdated);
            if (this.FormInfo != null)
            {
                _GuiInterface.SetName(this.MyFormInfo.Path);

                DirectoryInfo objParent = Directory.GetParent(MyFormInfo.Path);
                _strPath = objParent != null ? objParent.FullName : MyFormInfo.Path;
                _strName = Path.GetFileName(MyFormInfo.Path);

                // A parent with an empty root or the root "/" cannot be matched directly. Instead,
                // the loop takes the first mounted replica whose CurrentPath plus a separator
                // prefixes the path, ignoring case. The separator stops "/vol/rep" from matching
                // "/vol/rep2/x".
                string strRootPath = Path.GetPathRoot(_strPath);
                if (string.IsNullOrEmpty(strRootPath) || strRootPath == "/")
                {
                    //special case for getLink of Volume root
                    List<LocalReplica> arrLocalReplicas = LocalReplicaFactory.GetAll();
                    for (int i = 0; i < arrLocalReplicas.Count; i++)
                    {
                        if (arrLocalReplicas[i].Mounted && !string.IsNullOrEmpty(arrLocalReplicas[i].CurrentPath))
                        {
                            if (MyFormInfo.Path.StartsWith(arrLocalReplicas[i].CurrentPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                            {
                                _objLR = arrLocalReplicas[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    _objLR = LocalReplicaFactory.getMountedByCurrentPath(_strPath);
                }
                // Each failed lookup shows an error and returns before activate, so the dialog
                // stays in its error state.
                if (_objLR == null)
                {
                    _GuiInterface.SetMessage(LogCode.E_Playground_CurrentPathNotDefined, GUIKnightRiderType.Error);
                    return;
                }
                else
                {
                    _objWorkspace = WorkspaceFactory.getByLocalReplica(_objLR);
                    if (_objWorkspace == null)
                    {
                        _GuiInterface.SetMessage(LogCode.E_Playground_CurrentPathNotDefined, GUIKnightRiderType.Error);
                        return;
                    }
                    else
                    {
                        if (CurrentEnvironment.Platform == OSPlatform.Windows)
                        {
                            // Shows the workspace label followed by the path inside the replica,
                            // e.g. label "Team" with "D:\Rep\docs\a.txt" under "D:\Rep" gives
                            // "Team\docs\a.txt".
                            _GuiInterface.SetName(_objWorkspace.Label + this.MyFormInfo.Path.Substring(_objLR.CurrentPath.Length));
                        }
                        _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_objWorkspace);
                        if (_objAccount == null)
                        {
                            _GuiInterface.SetMessage(LogCode.E_Replica_AccountNotLoggedOn, GUIKnightRiderType.Error);
                            return;
                        }
                    }
                }
            }

            // This overwrites any name set above, so the final label is NotNormalPath whenever
            // form info is present.
            if (MyFormInfo != null)
            {
                _GuiInterface.SetName(MyFormInfo.NotNormalPath);
            }
            this._GuiInterface.activate();
        }

        /// <summary>
        /// Needs the load handler to have set _objLR, _strPath and _strName. It shows a loader
        /// message until the API task answers.
        /// </summary>
        private void _GuiInterface_copyToClipboardClicked(int pExpiryDays, int pExpiryDownloads, bool pNotify, string pAccessPassword,string pAccessType,bool pRequireIdent)
        {
            _GuiInterface.SetMessage(GUIMessageCode.GET_LINK, GUIKnightRiderType.Loader);

            // Example: _strPath "D:\Rep\docs" with CurrentPath "D:\Rep" becomes "\docs", then
            // "docs", then "docs\" and "docs/". With _strName "a.txt" the request path is
            // "docs/a.txt".
            string strRelativePath = _strPath.Substring(_objLR.CurrentPath.Length);
            if (strRelativePath.StartsWith("/") || strRelativePath.StartsWith(@"\"))
            {
                strRelativePath = strRelativePath.Substring(1);
            }
            // A target sitting directly in the replica root leaves the relative path empty, so
            // only the name is sent, with no leading slash.
            if (!string.IsNullOrEmpty(strRelativePath))
            {
                if (!strRelativePath.EndsWith(@"\") && !strRelativePath.EndsWith("/"))
                {
                    strRelativePath = strRelativePath + @"\";
                }
                strRelativePath = strRelativePath.Replace(@"\", "/");
            }
            // An existing directory at either path form gets a folder link; anything else is sent
            // as a file link.
            if (Directory.Exists(MyFormInfo.Path) || Directory.Exists(MyFormInfo.NotNormalPath))
            {
                _objGetFolderLinkApiTask = new GetFolderLinkApiTask(_objAccount, _objWorkspace, strRelativePath + _strName, pExpiryDays, pExpiryDownloads, pNotify, pAccessPassword, pAccessType, pRequireIdent);
                _objGetFolderLinkApiTask.OnApiMsgHandled += _objGetFolderLinkApiTask_OnApiMsgHandled;
                this._objGetFolderLinkApiTask.sendAsync();
            }
            else
            {
                _objGetPrideRiaApiTask = new GetPrideRiaApiTask(_objAccount, _objWorkspace, strRelativePath + _strName, pExpiryDays, pExpiryDownloads, pNotify, pAccessPassword, "", pAccessType, pRequireIdent);
                _objGetPrideRiaApiTask.OnApiMsgHandled += _objGetPrideRiaApiTask_OnApiMsgHandled;
                this._objGetPrideRiaApiTask.sendAsync();
            }
        }

        #region ApiCallDisplay Event Handler

        /// <summary>
        /// Detaches first so this task cannot call the controller again. On success the link goes
        /// to the clipboard and the dialog closes; on failure the status and message are shown and
        /// the dialog stays open for another try.
        /// </summary>
        private void _objGetFolderLinkApiTask_OnApiMsgHandled(object sender, Business.API.ApiMsgHandledEventArgs<GetFolderLinkApiResponse> e)
        {
            _GuiInterface.ClearMessage();
            _objGetFolderLinkApiTask.OnApiMsgHandled -= _objGetFolderLinkApiTask_OnApiMsgHandled;
            if (e.Response.Success)
            {
                Utilities.Clipboard.SetText(e.Response.FolderLink);
                _GuiInterface.Close();
            }
            else
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error,e.Response.Message);
            }
        }

        /// <summary>
        /// Mirrors the folder handler for file links, copying the PrideRia value of the response.
        /// </summary>
        private void _objGetPrideRiaApiTask_OnApiMsgHandled(object sender, Business.API.ApiMsgHandledEventArgs<GetPrideRiaApiResponse> e)
        {
            _GuiInterface.ClearMessage();
            _objGetPrideRiaApiTask.OnApiMsgHandled -= _objGetPrideRiaApiTask_OnApiMsgHandled;
            if (e.Response.Success)
            {
                Utilities.Clipboard.SetText(e.Response.PrideRia);
                _GuiInterface.Close();
            }
            else
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.Error,e.Response.Message);
            }
        }

        #endregion

        /// <summary>
        /// Only closes; unsubscribing happens in the closed handler that the close raises.
        /// </summary>
        private void btnCancel_Click()
        {
            _GuiInterface.Close();
        }
    }
}
