/*
 * Builds a token-authenticated poll request carrying the location Guid and the client version;
 * Version.ToString writes only the parts that are set, so version 2.1 is sent as "2.1".
 */
using System;

namespace ClientAPI.Request
{
    public class Poll : ControllerTokenRequest {

        public Poll(string token, Guid locationID, Version clientVersion) : base(token) {
            Params.Add("LocationID", locationID.ToString());
            Params.Add("ClientVersion", clientVersion.ToString());
        }
    }
}
