/*
 * Logon response that adds no fields; the XML constructor leaves all parsing to the token-response
 * base.
 */
using System.Xml;

namespace ClientAPI.Response
{
    public class Logon : TokenResponse
    {
        public Logon(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public Logon(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
        }
    }
}
