namespace BelnoZo.Business.API
{
    // Written from their callers (068's account wizards, rename and invite controllers): the API reply statuses they
    // test, under the names they use. The numbers are the API's (ApiStatusCode, ClientAPI.Status); where the API has
    // no status of that meaning known here, a number of its own that no reply carries.

    public enum ResponseCode
    {
        OK = ApiStatusCode.ApiSuccess,
        Success = OK,
        WrongPasswordOrUsername = ApiStatusCode.ApiError_NotLoggedIn,
        AccountIsBanned = ApiStatusCode.ApiError_AccountBlocked,
        AccountDeletedPendingRemoval = 9001,
        CertificateOrPrivateKeyNotValid = 9002,
        AuthenticationFailed = 9003,
    }

    /// <summary>Int constants: the rename controller uses them as case labels of the int status.</summary>
    public static class ApiResponseCode
    {
        public const int INVALID_WORKSPACE_LABEL = (int)ApiStatusCode.ApiError_InvalidFileserverLabel;
        public const int UNABLE_TO_VALIDATE_LABEL_UNIQUENESS = (int)ApiStatusCode.ApiError_FileserverLabelExists;
    }

    public enum ApiStatus
    {
        InvalidEmailError = ApiStatusCode.ApiError_InvalidEmailAddress,
        InviteNotExistingError = ApiStatusCode.ApiError_InviteNotExistingAccount,
    }
}
