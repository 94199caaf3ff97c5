/*
 * Response carrying an account name and email, read from XML only by the three-argument
 * constructor.
 */
using System.Xml;

namespace ClientAPI.Response
{
    public class RequestAccess : Response, IRequestAccess
    {
        public string AccountName { get; set; }
        public string Email { get; set; }

        public RequestAccess() : base(Status.Success, "")
        {
        }
        public RequestAccess(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public RequestAccess(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
            // Email is read from AccountEmail; a missing element throws on InnerText.
            AccountName = pXml.SelectSingleNode("AccountName").InnerText;
            Email = pXml.SelectSingleNode("AccountEmail").InnerText;
        }
    }
}
