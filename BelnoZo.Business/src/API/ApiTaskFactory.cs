/*
 * Creates every controller and storage API task through one object reached by getInstance, so the
 * choice of task class is made in one place. Each task method hands its arguments unchanged to one
 * task constructor and returns a new task on each call. Nothing is cached apart from the factory
 * itself. Most methods return IApiTask of the reply type, but logon returns the concrete
 * LogonApiTask. PostWorkflowApiTask, declared alongside, fills two request arguments in its
 * constructor and ignores its reply.
 */
using System.Collections.Generic;
using Accounts;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Business.API.ApiTasks;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Written from IApiTaskFactory and its callers (the API tasks, 068): makes each controller and storage API
    /// task, so that callers (and tests) can swap the factory.
    /// </summary>
    public class ApiTaskFactory : IApiTaskFactory
    {
        /// <summary>
        /// Stays null until the first getInstance call, which fills it. Being static, it then lives
        /// for the rest of the process.
        /// </summary>
        private static IApiTaskFactory _objFactory;

        /// <summary>
        /// Every call after the first returns the same object. The interface return type means
        /// callers depend only on IApiTaskFactory, not on this class.
        /// </summary>
        public static IApiTaskFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new ApiTaskFactory();
            return _objFactory;
        }

        /// <summary>
        /// None of these methods reuses a task. Two calls with the same arguments give two
        /// independent task objects.
        /// </summary>
        public IApiTask<GetClientSettingsApiResponse> GetClientSettings() => new GetClientSettingsApiTask();
        public IApiTask<LSApiResponse> CreateLSApiTask(Workspace pWorkspace, Account pAccount, string path) => new LSApiTask(pWorkspace, pAccount, path);
        /// <summary>
        /// This overload and the next differ only in whether the workspace is passed as an object
        /// or by name. A path left out arrives at the task as null.
        /// </summary>
        public IApiTask<GetPermissionsApiResponse> CreateGetPermissionsApiTask(Account objAccount, Workspace workspace, string path = null) => new GetPermissionsApiTask(objAccount, workspace, path);
        public IApiTask<GetPermissionsApiResponse> CreateGetPermissionsApiTask(Account objAccount, string workspaceName, string path = null) => new GetPermissionsApiTask(objAccount, workspaceName, path);
        public IApiTask<SyncRequestApiResponse> CreateSyncRequestApiTask(Account pAccount, Workspace pWorkspace) => new SyncRequestApiTask(pAccount, pWorkspace);
        public IApiTask<SyncReportApiResponse> CreateSyncReportApiTask(Workspace pWorkspace, string pSyncToken, Sync.SyncResult pSyncResult, Sync.SyncType pType) => new SyncReportApiTask(pWorkspace, pSyncToken, pSyncResult, pType);
        public IApiTask<BaseApiResponse> CreateRemoveArchiveApiTask(Account pAccount, Workspace pWorkspace) => new RemoveArchiveApiTask(pAccount, pWorkspace);
        public IApiTask<BaseApiResponse> CreateMoveApiTask(Account pAccount, Workspace pWorkspace, string pOldPath, string pNewPath) => new MoveApiTask(pAccount, pWorkspace, pOldPath, pNewPath);

        /// <summary>
        /// The four flags are all bool and are passed by position: FolderLink, Widget,
        /// Email2Folder, Invite. Swapping two of them would still compile but send the wrong grant,
        /// so keep this order matched to the task constructor.
        /// </summary>
        public IApiTask<BaseApiResponse> CreateInviteUserApiTask(Account pAccount, Workspace pWorkspace, string pMessage, List<string> pMailaddresses, WorkspaceAccessType pAccessType, bool pAllowFolderLink, bool pAllowWidget, bool pAllowEmail2Folder, bool pAllowInvite, string pPath) =>
            new InviteUserApiTask(pAccount, pWorkspace, pMessage, pMailaddresses, pAccessType, pAllowFolderLink, pAllowWidget, pAllowEmail2Folder, pAllowInvite, pPath);

        public IApiTask<GetServiceStatusApiResponse> CreateGetServiceStatusApiTask(string pApiUrl) => new GetServiceStatusApiTask(pApiUrl);
        public IApiTask<CheckAccountStatusApiResponse> CreateCheckAccountStatusApiTask(string pEmail) => new CheckAccountStatusApiTask(pEmail);

        /// <summary>
        /// pExtendedInfo and pSkipConfirm are both bool, and most of the other parameters are
        /// strings. Argument order here must follow the constructor exactly, because a swap would
        /// not be caught by type.
        /// </summary>
        public IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo, string pBrand, string pLanguage, string pComputerDescription, string pLocationID, bool pSkipConfirm) =>
            new CreateAccountApiTask(pEmail, pPassword, pFirstName, pLastName, pExtendedInfo, pBrand, pLanguage, pComputerDescription, pLocationID, pSkipConfirm);

        public IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName) => new CreateAccountApiTask(pEmail, pPassword, pFirstName, pLastName);
        public IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo, bool pSkipConfirm) => new CreateAccountApiTask(pEmail, pPassword, pFirstName, pLastName, pExtendedInfo, pSkipConfirm);
        public IApiTask<ChangeComputerDescriptionApiResponse> CreateChangeComputerDescriptionApiTask(Account pAccount, string pComputerDescription) => new ChangeComputerDescriptionApiTask(pAccount, pComputerDescription);
        public IApiTask<ResendConfirmationEmailApiResponse> CreateResendConfirmationEmailApiTask(string pEmail) => new ResendConfirmationEmailApiTask(pEmail);
        public IApiTask<GetPasswordPolicyApiResponse> CreateGetPasswordPolicyApiTask(Account pAccount) => new GetPasswordPolicyApiTask(pAccount);
        public IApiTask<GetFileserversApiResponse> CreateGetFileserversApiTask(Account pAccount) => new GetFileserversApiTask(pAccount);
        public IApiTask<CreateNotificationApiResponse> CreateNotificationApiTask(Account pAccount, Workspace pWorkspace, NotificationType pType, string pPath) => new CreateNotificationApiTask(pAccount, pWorkspace, pType, pPath);
        public IApiTask<GetFileserverInfoApiResponse> CreateGetFileserverInfoApiTask(Account pAccount, Workspace ws, bool pExtendedInfo) => new GetFileserverInfoApiTask(pAccount, ws, pExtendedInfo);
        public IApiTask<GetFileserverInfoApiResponse> CreateGetFileserverInfoApiTask(Account pAccount, string pFileserverName, bool pExtendedInfo) => new GetFileserverInfoApiTask(pAccount, pFileserverName, pExtendedInfo);
        public IApiTask<CheckFileserverLabelApiResponse> CheckFileserverLabelApiTask(string pLabel) => new CheckFileserverLabelApiTask(pLabel);
        public IApiTask<CreateVaultApiResponse> CreateVaultApiTask(Account pAccount, string pLabel) => new CreateVaultApiTask(pAccount, pLabel);
        public IApiTask<BaseApiResponse> TheftGuardSuccessApiTask(string pLocationID) => new TheftGuardSuccessApiTask(pLocationID);

        /// <summary>
        /// When the caller omits them, CertKey and salt reach the task as null and samlType as
        /// SamlType.IdpLink.
        /// </summary>
        public IApiTask<GetAccountInfoApiResponse> CreateGetAccountInfoApiTask(string pToken, string pPassword, AuthMethod pAuthmethod, bool pExtendedInfo, string CertKey = null, string salt = null, SamlType samlType = SamlType.IdpLink) =>
            new GetAccountInfoApiTask(pToken, pPassword, pAuthmethod, pExtendedInfo, CertKey, salt, samlType);

        public IApiTask<BaseApiResponse> CreateLogoutApiTask(string pToken) => new LogoutApiTask(pToken);
        public IApiTask<GetPendingInvitesApiResponse> GetPendingInvites(Account pAccount) => new GetPendingInvitesApiTask(pAccount);
        /// <summary>
        /// The logon methods return LogonApiTask itself, not IApiTask, so callers keep access to
        /// its own members.
        /// </summary>
        public LogonApiTask CreateLogonApiTask() => new LogonApiTask();
        /// <summary>
        /// A call with only a string, as in CreateLogonApiTask("a@b"), binds to this overload. C#
        /// prefers the candidate that needs no default parameters filled, so the three-parameter
        /// string overload below is not chosen.
        /// </summary>
        public LogonApiTask CreateLogonApiTask(string pEmail) => new LogonApiTask(pEmail);
        public LogonApiTask CreateLogonApiTask(Account pEmail, string password = null, string pTwoFactorCode = null) => new LogonApiTask(pEmail, password, pTwoFactorCode);
        public LogonApiTask CreateLogonApiTask(string pEmail, string password = null, string pTwoFactorCode = null) => new LogonApiTask(pEmail, password, pTwoFactorCode);
        public IApiTask<GetThemeApiResponse> CreateGetThemeApiTask(Account pAccount) => new GetThemeApiTask(pAccount);
        public IApiTask<BaseApiResponse> CreateLockApiTask(Workspace pWs, string pSyncToken, string pRelativePath, int durationInSeconds) => new LockApiTask(pWs, pSyncToken, pRelativePath, durationInSeconds);
        public IApiTask<BaseApiResponse> CreateUnlockApiTask(Workspace pWs, string pSyncToken, string pRelativePath) => new UnlockApiTask(pWs, pSyncToken, pRelativePath);
        public IApiTask<BaseApiResponse> CreatPostWorkflowTask(Account pAccount, Workspace pWorkspace) => new PostWorkflowApiTask(pAccount, pWorkspace);
    }

    /// <summary>Written from IApiTaskFactory.CreatPostWorkflowTask (no task class in the tree): asks the controller to
    /// run the workspace's post-sync workflow (Task=PostWorkflow, FileserverName).</summary>
    public class PostWorkflowApiTask : BaseCtrllerLoggedOnApiTask<BaseApiResponse>
    {
        /// <summary>
        /// The account goes to the base constructor. A null pWorkspace throws only after the base
        /// has run, when Name is read.
        /// </summary>
        public PostWorkflowApiTask(Account pAccount, Workspace pWorkspace) : base(pAccount)
        {
            // These keys are set after the base constructor, so they replace any entries of the
            // same name it may have added.
            StringArguments["Task"] = "PostWorkflow";
            StringArguments["FileserverName"] = pWorkspace.Name;
        }

        /// <summary>
        /// The reply is accepted without inspection. Nothing is read from it or stored, whatever
        /// status it carries.
        /// </summary>
        public override void runHandler(BaseApiResponse pResponse)
        {
        }
    }
}
