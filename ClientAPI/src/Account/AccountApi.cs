/*
 * Fetches account details from the service. The constructor fixes a location ID and client
 * version, and GetAccountInfo packs them with the caller's token into one request. That request
 * goes through the request factory, and the account data is returned only when the reply reports
 * Success.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ClientAPI.Exceptions;
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI.Account
{
    public class AccountApi : BaseApi, IAccountApi
    {
        private readonly Version clientVersion;
        private readonly Guid locatioID;

        public AccountApi(Guid locatioID, Version clientVersion) : base(new RequestFactory())
        {
            this.locatioID = locatioID;
            this.clientVersion = clientVersion;
        }

        [ExcludeFromCodeCoverage]
        public AccountApi(IRequestFactory requestFactory, Guid locatioID, Version clientVersion) : base(requestFactory)
        {
            this.locatioID = locatioID;
            this.clientVersion = clientVersion;
        }

        /// <summary>
        /// Any status other than Success throws ApiException carrying that status, so callers never
        /// receive a partial AccountInfo.
        /// </summary>
        public AccountInfo GetAccountInfo(string token, bool getExtendedInfo, string certKey = null)
        {
            var response = requestFactory.Send<GetAccountInfoResponse>(new GetAccountInfoRequest(token, locatioID, clientVersion, getExtendedInfo, certKey));

            if (response.Status != Status.Success)
            {
                throw new ApiException(response.Status, $"Get Account Info failed with status: {response.Status}");
            }

            return response.Info;
        }
    }
}
