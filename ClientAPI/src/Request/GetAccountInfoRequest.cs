/*
 * Controller account-info request, built either from a token, location, client version and
 * extended-info flag, or from an email address alone with no token.
 */
using System;
using System.Net.Mail;

namespace ClientAPI.Request
{
    public class GetAccountInfoRequest : ControllerRequest
    {
        public GetAccountInfoRequest(string token, Guid locationId, Version clientVersion, bool getExtendedInfo, string certKey=null)
        {
            SetToken(token);
            Params.Add("LocationID", locationId.ToString());
            Params.Add("ClientVersion", clientVersion.ToString());
            // Sent as lower-case true or false; CertKey is added only when it is not blank.
            Params.Add("ExtendedInfo", getExtendedInfo.ToString().ToLower());
            if (!string.IsNullOrWhiteSpace(certKey))
            {
                Params.Add("CertKey", certKey);
            }
        }
        public GetAccountInfoRequest(MailAddress email)
        {
            Params.Add("Email", email.Address);
        }

        public override string GetTask()
        {
            return "GetAccountInfo";
        }

    }
}
