/*
 * Drives the window for setting a watch notification on a local file or folder. On start it wires
 * the window's events and shows the item's name, or shows an error when the path is neither an
 * existing file nor an existing directory. Saving picks a logged-on account for the workspace that
 * holds the path. It then turns the path into a workspace-relative, forward-slash form and sends
 * an asynchronous create-notification request. The reply either closes the window or shows the
 * server's status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Presentation.Interfaces;
using Utilities.ErrorReporting;
using Logging;
using Utilities;

namespace BelnoZo.Presentation
{
    public class SetNotificationController : BaseController<ISetNotification, FormInfo.SetNotificationFormInfo>
    {
        private Account _objAccount;
        private Workspace _objWorkspace;
        private readonly ILog log = LogManager.GetClassLogger(typeof(SetNotificationController));
        public SetNotificationController(ISetNotification pGuiInterface) : base(pGuiInterface) { }

        public SetNotificationController(ISetNotification pGuiInterface, FormInfo.SetNotificationFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo) { }

        protected override void initialise()
        {
            _GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
            _GuiInterface.saveClicked += new ClickEventHandler(btnSave_Click);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.onlineClicked += new ClickEventHandler(_GuiInterface_onlineClicked);
            // The directory test comes first; for a folder the last path segment becomes the name,
            // so C:\Data\Docs gives Docs.
            if (Directory.Exists(MyFormInfo.Path))
            {
                _GuiInterface.SetFileOrFolderName(new DirectoryInfo(MyFormInfo.Path).Name);
            }
            else if (File.Exists(MyFormInfo.Path))
            {
                // For a file such as C:\Data\a.txt, the name shown is a.txt.
                _GuiInterface.SetFileOrFolderName(System.IO.Path.GetFileName(MyFormInfo.Path));
            }
            else
            {
                _GuiInterface.SetMessage(LogCode.SetNotification_PathNeitherFileNorDirectory, GUIKnightRiderType.CommandError);
            }
        }

        void _GuiInterface_load()
        {
        }

        void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
            _GuiInterface.saveClicked -= new ClickEventHandler(btnSave_Click);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        void btnCancel_Click()
        {
            _GuiInterface.Close();
        }

        void btnSave_Click()
        {
            // The busy indicator with abort is shown before the lookups and stays until the reply
            // handler or the no-account error replaces it.
            _GuiInterface.SetMessage(GUIMessageCode.Wait, GUIKnightRiderType.CommandIndicateActivityWithAbort);
            _objWorkspace = WorkspaceFactory.getByFilePath(MyFormInfo.Path);            
            // An account with write access is preferred; failing that, the logged-on account with
            // the highest permissions for the workspace is used.
            _objAccount = AccountFactory.getLoggedOnWithWriteAccessForWorkspace(_objWorkspace, "");
            if (_objAccount == null)
            {
                _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(_objWorkspace);                
            }

            // When no account is found, the error is reported and shown, and no request is sent.
            if (_objAccount == null)
            {
                ErrorReporter.report(LogCode.AccountsFactoryCouldNotReturnLoggedOnWithHighestPermissions, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for "
                    + _objWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!", null);
                _GuiInterface.SetMessage(LogCode.AccountsFactoryCouldNotReturnLoggedOnWithHighestPermissions, GUIKnightRiderType.CommandError);
                return;
            }

            LocalReplica objLocalReplica = LocalReplicaFactory.getByWorkspace(_objWorkspace);
                       
            // Remove local workspace-path from the given path
            string strFileOrFolderName = MyFormInfo.Path;
            // For example, with CurrentPath C:\WS and path C:\WS\Docs\a.txt, the cut leaves
            // \Docs\a.txt, the leading separator is dropped, and the slash swap below gives
            // Docs/a.txt. A path outside the replica keeps its full form, with only its slashes
            // swapped.
            if (MyFormInfo.Path.StartsWith(objLocalReplica.CurrentPath))
            {
                strFileOrFolderName = MyFormInfo.Path.Substring(objLocalReplica.CurrentPath.Length);
                if (strFileOrFolderName.StartsWith("/") || strFileOrFolderName.StartsWith("\\"))
                {
                    strFileOrFolderName = strFileOrFolderName.Remove(0, 1); // remove leading separator
                }
            }
            // Backslashes become forward slashes after the prefix and leading separator are cut.
            strFileOrFolderName = strFileOrFolderName.Replace("\\", "/");

            // The request always asks for a Watch notification; sendAsync returns without waiting,
            // and the result arrives through the handler subscribed next.
            IApiTask<CreateNotificationApiResponse> objCreateNotificationTask = ApiTaskFactory.getInstance().CreateNotificationApiTask(_objAccount, _objWorkspace, NotificationType.Watch, strFileOrFolderName);
            objCreateNotificationTask.OnApiMsgHandled += new BaseApiTask<CreateNotificationApiResponse>.ApiMsgHandledEventHandler(objCreateNotificationTask_OnApiMsgHandled);
            objCreateNotificationTask.sendAsync();
        }

        void objCreateNotificationTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<CreateNotificationApiResponse> e)
        {
            // On success the wait message is cleared before closing; on failure the window stays
            // open and shows the response status and message in place of the busy indicator.
            if (e.Response.Success)
            {
                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
            }
            else
            {
                _GuiInterface.SetMessage(e.Response.Status, GUIKnightRiderType.CommandError, e.Response.Message);
            }
        }

        void _GuiInterface_onlineClicked()
        {
            // Opens the web address configured in Settings.
            BrowseTo(Settings.MyDorneVioUrl);
        }
    }
}
