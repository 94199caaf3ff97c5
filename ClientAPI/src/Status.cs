/*
 * Status codes the API classes compare against Success (1); values are explicit, so declaration
 * order, such as InvalidAccessType 4042 after 4044, has no effect.
 */
namespace ClientAPI
{
    public enum Status
    {
        Success = 1,
        ServiceUnavailable = 101,
        TimedOut = 102,
        Exception = 999,
        InvalidTask = 1005,
        AccountNotFound = 2001,
        FileserverNotFound = 2002,
        FileOrFolderDoesNotExist = 2003,
        FileDoesNotExist = 2004,
        EmailAddressRequired = 3015,
        Required_Path = 3032,
        ServerUnreachable = 3801,
        InvalidEmailAddress = 4003,
        /// <summary>
        /// LogonApi turns NotLoggedIn and AccountExpired into NotLoggedOnException rather than
        /// ApiException.
        /// </summary>
        NotLoggedIn = 4004,
        AccountExpired = 4005,
        UnauthorizedAction = 4006,
        FileServerNotPaid = 4007,
        FileserverWasRemoved = 4008,
        FileserverLabelExists = 4018,
        FileserverLabelBlackListed = 4019,
        InvalidFileserverLabel = 4020,
        AccountBlocked = 4026,
        FileserverLabelInUse = 4027,
        InvalidFileOrFolderName = 4029,
        WorkspaceNotInstalled = 4044,
        InvalidAccessType = 4042,
        InvalidViewType = 4060,
        InvalidEnableLastModified = 4061,
        InvalidEnableSizeColumn = 4062,
        InvalidShowSlideShow = 4063,
        InvalidWidth = 4064,
        InvalidHeight = 4065,
        InviteNotExistingAccount = 4112,
        MaxVaultsReached = 4267,
        InvalidAuthMethod = 4287,
        PasswordExpired = 4302,
        TwoFactorSecret = 4305,
        InvalidTwoFactorCode = 4306,

        // Names the sync problem solutions (058) test a move reply with.
        OK = Success,
        /// <summary>
        /// OK and BadPathNode share values with Success and FileOrFolderDoesNotExist, so they
        /// compare equal, and ToString on 1 or 2003, as in the error messages built from Status,
        /// may yield either name.
        /// </summary>
        BadPathNode = FileOrFolderDoesNotExist
    }
}
