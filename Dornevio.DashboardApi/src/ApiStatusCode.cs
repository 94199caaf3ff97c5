// BASED ON World Online Api v4.1.0

public enum ApiStatusCode
{
    /// <summary>
    /// Success is true only for this value. Any other Status counts as failure, including the -2
    /// given to an unparsable reply, which no member here names.
    /// </summary>
    ApiSuccess = 1,
    /// <summary>
    /// DashboardApiTask reports this when the remote receiver cannot be found.
    /// </summary>
    ApiError_ServiceUnavailable = 101,
    /// <summary>
    /// DashboardApiTask builds this when no reply arrives within TimeOut. It is the only code that
    /// triggers the automatic retry.
    /// </summary>
    ApiError_TimedOut = 102,
    /// <summary>
    /// Wraps an exception thrown while sending a request.
    /// </summary>
    ApiError_Exception = 999,
    ApiError_InvalidTask = 1005,
    ApiError_AccountNotFound = 2001,
    ApiError_FileserverNotFound = 2002,
    ApiError_FileDoesNotExist = 2004,
    ApiError_Required_Path = 3032,
    ApiError_Required_Website = 3036,
    ApiError_InvalidEmailAddress = 4003,
    ApiError_NotLoggedIn = 4004,
    ApiError_AccountExpired = 4005,
    ApiError_UnauthorizedAction = 4006,
    ApiError_FileServerNotPaid = 4007,
    ApiError_FileserverWasRemoved = 4008,
    ApiError_FileserverLabelBlackListed = 4019,
    ApiError_InvalidFileserverLabel = 4020,
    ApiError_AccountBlocked = 4026,
    ApiError_FileserverLabelInUse = 4020,
    ApiError_InvalidFileOrFolderName = 4029,
    ApiError_WorkspaceNotInstalled = 4044,
    ApiError_InvalidAccessType = 4042,
    ApiError_InvalidViewType = 4060,
    ApiError_InvalidEnableLastModified = 4061,
    ApiError_InvalidEnableSizeColumn = 4062,
    ApiError_InvalidShowSlideShow = 4063,
    ApiError_InvalidWidth = 4064,
    ApiError_InvalidHeight = 4065,

    // Database error codes..
    DBApiError_UserIgnoreNotFound = -101,
    DBApiError_UserIgnoreAlreadyExists = -102
}
