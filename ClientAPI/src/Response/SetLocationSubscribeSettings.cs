/*
 * The reply to saving a sync problem notification choice; it adds nothing to the token response,
 * so callers read only its Status.
 */
using System.Xml;

namespace ClientAPI.Response
{
    public class SetLocationSubscribeSettings : TokenResponse
    {
        public SetLocationSubscribeSettings(Status pStatus, string pMessage) : base(pStatus, pMessage) {
        }

        public SetLocationSubscribeSettings(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
        }
    }
}
