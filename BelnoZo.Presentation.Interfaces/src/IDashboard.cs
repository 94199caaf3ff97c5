/*
 * Dashboard view contract: the caller adds and removes accounts and workspaces, then updates each
 * workspace field by field through setters keyed by a vault-name string, while the view reports
 * user actions as events carrying one to three values. The same contract carries ignore entries,
 * theme, trial information and import options, and exposes another IForm through WrappedInterface.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IDashboard : IForm
    {
        event genericEventHandler<string> workspaceOpenClicked;
        event genericEventHandler<string> workspaceOpenWebInterfaceClicked;
        event genericEventHandler<string> workspaceGetHelpClicked;
        event genericEventHandler<string> workspaceInviteGuestsClicked;
        event genericEventHandler<string, string> workspaceMainImportClicked;
        event genericEventHandler<string, string> workspaceImportAsSyncedVaultClicked;
        event genericEventHandler<string, string> workspaceImportAsSyncedFolderClicked;
        event genericEventHandler<string, string> workspaceImportAsWebDriveClicked;
        event genericEventHandler<string> workspaceUsersAndPermissionsClicked;
        event genericEventHandler<string> workspaceRemoveClicked;
        event genericEventHandler<string> workspaceRetryClicked;
        event genericEventHandler<string> workspaceSuspendClicked;
        event genericEventHandler<string> workspaceManageIgnoresClicked;
        event genericEventHandler<string> accountPurchaseClicked;
        /// <summary>
        /// Carries a bool, the same kind of value SetShowUnimportedVaults pushes into the view.
        /// </summary>
        event genericEventHandler<bool> showHideUnimportedVaultsClicked;
        /// <summary>
        /// Its argument types follow AddIgnoreFile's parameter order, string, bool, string, so the
        /// same three values can be passed back.
        /// </summary>
        event genericEventHandler<string, bool, string> workspaceToggleIgnoreClicked;
        event genericEventHandler<string> workspaceHandleSyncProblemsClicked;
        event genericEventHandler<string> workspaceHandleQuotaExceededClicked;
        event genericEventHandler<string> workspaceSyncNowClicked;
        event genericEventHandler<string> workspaceConnectClicked;
        event genericEventHandler<string> workspaceDisconnectClicked;
        event genericEventHandler<string> workspaceShowActivityLogClicked;
        event genericEventHandler<string> workspacePropertiesClicked;
        event genericEventHandler<string> workspaceManageExternalClientAccessClicked;
        /// <summary>
        /// Trial data comes as both an expiry date and a days-remaining count; nothing here derives
        /// one from the other, so the caller must pass them consistently. SetTrialInfo later
        /// replaces the same four values for an existing email.
        /// </summary>
        void AddAccount(string pEmail, GUILogonState pLogonStatus, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink);
        void RemoveAccount(string pEmail);
        void SetTheme(string pHeaderColor, string pLinkColor, byte[] pHeaderImageData);
        void SetAccountLogonStatus(string pEmail, GUILogonState pLogonStatus);
        void SetTrialInfo(string pEmail, bool pTrialEnabled, DateTime pTrialExpiryDate, int pTrialDaysRemaining, bool pShowPurchaseLink);
        /// <summary>
        /// Takes a workspace's whole initial state in fifteen arguments; afterwards each field
        /// changes through its own setter keyed by vault name. pProgress is a byte, so it holds 0
        /// to 255.
        /// </summary>
        void AddWorkspace(string pEmail, string pLabel, string vaultName, string pDriveLetter, GUIImportType pImportType, GUISyncState pSyncState, DateTime pLastUpdateDStamp, byte pProgress, TimeSpan pTimeLeft, GUIWorkspaceInitializeState pInitalizeState, bool pInvitesAllowed, bool pEnableManageExternalClientAccess, bool pRenameAllowed, bool pAllowSuspend, bool pHasSyncProblems);
        /// <summary>
        /// Removes a list of workspaces in one call, unlike RemoveAccount, which takes a single
        /// email.
        /// </summary>
        void RemoveWorkspaces(List<string> pVaultNames);
        void SetWorkspaceOwner(string pVaultName, string pEmail);
        void SetWorkspaceAccess(string pVaultName, bool pInvitesAllowed, bool pRenameAllowed);
        void SetWorkspaceSyncProgress(string pVaultName, byte pProgress);
        void SetWorkspaceDriveLetter(string pVaultName, string pDriveLetter);
        void SetWorkspaceSyncStatus(string pVaultName, GUISyncState pSyncState);
        void SetWorkspaceImportType(string pVaultName, GUIImportType pImportType);
        void SetWorkspaceHasSyncProblems(string pVaultName, bool pHasSyncProblems);
        void SetWorkspaceHasQuotaExceeded(string pName, bool pHasQuotaExceeded);
        void SetWorkspaceLastUpdateDStamp(string pVaultName, DateTime pLastUpdateDStamp);
        void SetWorkspaceInitializeStatus(string pVaultName, GUIWorkspaceInitializeState pInitializeState);
        void SetWorkspaceTimeLeft(string pVaultName, TimeSpan pTimeLeft);
        void SetMainImportDescription(string pDescription);
        /// <summary>
        /// Each ignore call takes the ignore string together with a vault name, identifying an
        /// entry by the pair.
        /// </summary>
        void AddIgnoreFile(string pIgnore, bool pActive, string pVaultName);
        void RemoveIgnoreFile(string pIgnore, string pVaultName);
        void SetIgnoreActiveStatus(string pIgnore, bool pActive, string pVaultName);
        void SetTheftGuardId(string pId);
        void SetFileserverRemovalEnabled(bool pEnabled);
        void SetComputerDescription(string pDescription);
        void SetWorkspaceLabel(string pVaultName, string pNewLabel);
        void SetImportRowVisable(bool pVisable);
        void SetAllowSpinnerAnimation(bool allowAnimation);
        void SetShowUnimportedVaults(bool pValue);

        /// <summary>
        /// These three properties are write-only: the view can be told the import options but never
        /// asked for them.
        /// </summary>
        bool AllowImportAsWebDrive { set; }
        bool AllowImportAsSynchronizedFolder { set; }
        bool AllowImporting { set; }
        /// <summary>
        /// Returns a separate IForm even though IDashboard itself extends IForm.
        /// </summary>
        IForm WrappedInterface { get; }
    }
}
