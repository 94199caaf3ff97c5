/*
 * Builds one task per remote API call; each is an IApiTask whose type argument fixes the response
 * class that send returns and runHandler takes. Calls with no dedicated response type use
 * BaseApiResponse, and the logon calls return the concrete LogonApiTask instead. Many calls have
 * overloads that take either an object (Account, Workspace) or a name or key in its place.
 */
using BelnoZo.Business.API.ApiResponses;
using System.Collections.Generic;
using Accounts;

namespace BelnoZo.Business.API
{
    public interface IApiTaskFactory
    {
        IApiTask<GetClientSettingsApiResponse> GetClientSettings();

        /// <summary>
        /// Takes the workspace before the account, the reverse of the permissions and sync request
        /// calls below, so check argument order when editing callers.
        /// </summary>
        IApiTask<LSApiResponse> CreateLSApiTask(Workspace pWorkspace, Account pAccount, string path);

        /// <summary>
        /// The path defaults to null; the overload below is the same call keyed by workspace name
        /// rather than by Workspace object.
        /// </summary>
        IApiTask<GetPermissionsApiResponse> CreateGetPermissionsApiTask(Account objAccount, Workspace workspace, string path = null);

        IApiTask<GetPermissionsApiResponse> CreateGetPermissionsApiTask(Account objAccount, string workspaceName, string path = null);

        IApiTask<SyncRequestApiResponse> CreateSyncRequestApiTask(Account pAccount, Workspace pWorkspace);

        IApiTask<SyncReportApiResponse> CreateSyncReportApiTask(Workspace pWorkspace, string pSyncToken, Sync.SyncResult pSyncResult, Sync.SyncType pType);

        IApiTask<BaseApiResponse> CreateRemoveArchiveApiTask(Account pAccount, Workspace pWorkspace);

        IApiTask<BaseApiResponse> CreateMoveApiTask(Account pAccount, Workspace pWorkspace, string pOldPath, string pNewPath);

        /// <summary>
        /// The four bool flags are positional and all of one type, so swapping FolderLink, Widget,
        /// Email2Folder or Invite still compiles; pass them by name.
        /// </summary>
        IApiTask<BaseApiResponse> CreateInviteUserApiTask(Account pAccount, Workspace pWorkspace, string pMessage, List<string> pMailaddresses, WorkspaceAccessType pAccessType, bool pAllowFolderLink, bool pAllowWidget, bool pAllowEmail2Folder, bool pAllowInvite, string pPath);

        /// <summary>
        /// Keyed by an API URL rather than by an account or workspace.
        /// </summary>
        IApiTask<GetServiceStatusApiResponse> CreateGetServiceStatusApiTask(string pApiUrl);

        IApiTask<CheckAccountStatusApiResponse> CreateCheckAccountStatusApiTask(string pEmail);

        // Added: the watch notification the presentation's SetNotification screen (068) asks for.
        IApiTask<CreateNotificationApiResponse> CreateNotificationApiTask(Account pAccount, Workspace pWorkspace, NotificationType pType, string pPath);

        IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo, string pBrand, string pLanguage, string pComputerDescription, string pLocationID, bool pSkipConfirm);

        IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName);

        IApiTask<CreateAccountApiResponse> CreateCreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo, bool pSkipConfirm);

        IApiTask<ChangeComputerDescriptionApiResponse> CreateChangeComputerDescriptionApiTask(Account pAccount, string pComputerDescription);

        IApiTask<ResendConfirmationEmailApiResponse> CreateResendConfirmationEmailApiTask(string pEmail);

        IApiTask<GetPasswordPolicyApiResponse> CreateGetPasswordPolicyApiTask(Account pAccount);

        IApiTask<GetFileserversApiResponse> CreateGetFileserversApiTask(Account pAccount);

        IApiTask<GetFileserverInfoApiResponse> CreateGetFileserverInfoApiTask(Account pAccount, Workspace ws, bool pExtendedInfo);

        IApiTask<GetFileserverInfoApiResponse> CreateGetFileserverInfoApiTask(Account pAccount, string pFileserverName, bool pExtendedInfo);

        /// <summary>
        /// Like TheftGuardSuccessApiTask and GetPendingInvites, this name lacks the Create prefix
        /// but still returns a task.
        /// </summary>
        IApiTask<CheckFileserverLabelApiResponse> CheckFileserverLabelApiTask(string pLabel);

        IApiTask<CreateVaultApiResponse> CreateVaultApiTask(Account pAccount, string pLabel);

        IApiTask<BaseApiResponse> TheftGuardSuccessApiTask(string pLocationID);

        /// <summary>
        /// CertKey and salt default to null and samlType to SamlType.IdpLink, so callers passing
        /// only token, password, method and flag get those values.
        /// </summary>
        IApiTask<GetAccountInfoApiResponse> CreateGetAccountInfoApiTask(string pToken, string pPassword, AuthMethod pAuthmethod, bool pExtendedInfo, string CertKey = null, string salt = null, SamlType samlType = SamlType.IdpLink);

        IApiTask<BaseApiResponse> CreateLogoutApiTask(string pToken);

        IApiTask<GetPendingInvitesApiResponse> GetPendingInvites(Account pAccount);

        LogonApiTask CreateLogonApiTask();

        /// <summary>
        /// A call with one string argument binds to this overload, not to the one below, because C#
        /// prefers the candidate that needs no omitted optional parameters.
        /// </summary>
        LogonApiTask CreateLogonApiTask(string pEmail);

        LogonApiTask CreateLogonApiTask(Account pEmail, string password = null, string pTwoFactorCode = null);

        LogonApiTask CreateLogonApiTask(string pEmail, string password = null, string pTwoFactorCode = null);

        IApiTask<GetThemeApiResponse> CreateGetThemeApiTask(Account pAccount);

        /// <summary>
        /// The lock duration is given in seconds; the unlock call below takes the same workspace,
        /// token and path but no duration.
        /// </summary>
        IApiTask<BaseApiResponse> CreateLockApiTask(Workspace pWs, string pSyncToken, string pRelativePath, int durationInSeconds);

        IApiTask<BaseApiResponse> CreateUnlockApiTask(Workspace pWs, string pSyncToken, string pRelativePath);

        IApiTask<BaseApiResponse> CreatPostWorkflowTask(Account pAccount, Workspace pWorkspace);

    }
}
