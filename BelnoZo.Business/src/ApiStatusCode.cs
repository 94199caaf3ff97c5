/// <summary>
/// Numeric result codes of API and dashboard calls. Most are positive, while the two ignore-list
/// codes are negative. Members are not declared in numeric order; for example, 4042 follows 4044.
/// Alias members share a value, so a code compares equal under either name, and Enum.ToString on
/// such a value may print either name.
/// </summary>
public enum ApiStatusCode
{
    /// <summary>
    /// SUCCESS, declared next, has this same value 1.
    /// </summary>
    ApiSuccess = 1,
    // The dashboard API's name for it (DashboardApiResponse).
    SUCCESS = ApiSuccess,
    ApiError_ServiceUnavailable = 101,
    ApiError_TimedOut = 102,
    ApiError_Exception = 999,
    ApiError_InvalidTask = 1005,
    ApiError_AccountNotFound = 2001,
    ApiError_FileserverNotFound = 2002,
    ApiError_FileDoesNotExist = 2004,
    ApiError_EmailAddressRequired = 3015,
    ApiError_Required_Path = 3032,
    ApiError_ServerUnreachable = 3801,
    ApiError_InvalidEmailAddress = 4003,
    ApiError_NotLoggedIn = 4004,
    ApiError_AccountExpired = 4005,
    ApiError_UnauthorizedAction = 4006,
    ApiError_FileServerNotPaid = 4007,
    ApiError_FileserverWasRemoved = 4008,
    ApiError_FileserverLabelExists = 4018,
    ApiError_FileserverLabelBlackListed = 4019,
    ApiError_InvalidFileserverLabel = 4020,
    ApiError_AccountBlocked = 4026,
    ApiError_FileserverLabelInUse = 4027,
    ApiError_InvalidFileOrFolderName = 4029,
    ApiError_WorkspaceNotInstalled = 4044,
    ApiError_InvalidAccessType = 4042,
    ApiError_InvalidViewType = 4060,
    ApiError_InvalidEnableLastModified = 4061,
    ApiError_InvalidEnableSizeColumn = 4062,
    ApiError_InvalidShowSlideShow = 4063,
    ApiError_InvalidWidth = 4064,
    ApiError_InvalidHeight = 4065,
    ApiError_InviteNotExistingAccount = 4112,
    ApiError_MaxVaultsReached = 4267,
    ApiError_InvalidAuthMethod = 4287,
    ApiError_PasswordExpired = 4302,
    ApiError_TwoFactorSecret = 4305,
    ApiError_InvalidTwoFactorCode = 4306,
    /// <summary>
    /// The dashboard names on the last line reuse these two values, so DashboardApiIgnoreNotRemoved
    /// equals -101.
    /// </summary>
    DBApiError_UserIgnoreNotFound = -101,
    DBApiError_UserIgnoreAlreadyExists = -102,
    DashboardApiIgnoreNotRemoved = DBApiError_UserIgnoreNotFound, DashboardApiIgnoreNotAdded = DBApiError_UserIgnoreAlreadyExists // names 068's DashboardApiTask answers by
}
