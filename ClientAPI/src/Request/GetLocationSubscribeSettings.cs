/*
 * Builds a token-authenticated request for one location's subscribe settings, sending the location
 * Guid in its hyphenated string form as ID.
 */
using System;

namespace ClientAPI.Request
{
    public class GetLocationSubscribeSettings : StorageTokenRequest {

        public GetLocationSubscribeSettings(string pToken, Guid locationID) : base(pToken) {
            Params.Add("ID", locationID.ToString());
        }
    }
}
