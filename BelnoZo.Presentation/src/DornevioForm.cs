/*
 * Lists the forms the presentation layer can identify. Each FormInfo subclass passes one member to
 * its base constructor, so that member names the form the info describes.
 */
namespace BelnoZo.Presentation
{
    /// <summary>
    /// Members take implicit values counting from zero in declaration order. Inserting or
    /// reordering a member therefore changes the number of every member after it, and any code that
    /// stores or compares those numbers sees the shift. Adding members at the end, as the last
    /// group does, keeps the earlier numbers.
    /// </summary>
    public enum DorneVioForm
    {
        About,
        AccessSettings,
        AccountConfirmation,
        AccountExpired,
        Activity,
        AddAccountWizard,
        AddAccountWizardCreateWorkspace,
        AddExistingAccountWizardImportWorkspaces,
        AddFileNote,
        CheckForUpdates,
        CloseWarning,
        CloseWhileSyncWarning,
        ConfirmGuestRemoval,
        CreateWorkspace,
        Dashboard,
        DashboardSettings,
        DownloadGettingStarted,
        Fake,
        PrideRia,
        FinishAddAccountWizard,
        FolderLink,
        GetLink,
        Ignores,
        InviteNewGuest,
        Logon,
        ProxyLogon,
        ProxySettings,
        RebootRequired,
        ReinvitePendingGuests,
        RemoveAccount,
        RemoveGuests,
        RemoveWorkspace,
        RequestPassword,
        SamlBrowser,
        StatusIcon,
        SuspendWorkspace,
        SyncProblemHandler,
        TheftGuardSettings,
        UpdateAvailable,
        UpgradeToSolFSForMac,
        UpgradeWorkspace,
        WorkspaceProperties,
        SignUpSelection,
        SignUpCreateAccount,
        SignUpCreateAccountCreateWorkspace,
        SignUpConfirmAccount,
        SignUpExistingAccountImportWorkspaces,
        SignUpExistingAccountImportExistingWorkspaces,
        SignUpExistingAccount,
        SignUpPendingInvites,
        SignUpTourFirstScreen,
        SignUpTourSecondScreen,
        SignUpTourThirdScreen,
        SignUpUnavailableDriveLetters,
        SignUpLaunchScreen,
        WorkspaceSubscribers,
        CreateDirectory,
        SetHostname,
        NoClientSettings,
        LockItem,
        UnlockItem,
        ServiceInfo,
        // Forms whose FormInfo, controller and invoker stand in this layer.
        ActivateWorkspaces, ActiveDirectoryAddressBook, AddDomainAccountWizard, EditYourContacts, GetWidget,
        ImportContacts, KerberosAddAccountWizard, KerberosLogon, ProxyCredentialResetter, RenameWorkspace,
        SetNotification, WidgetHTML
    }
}
