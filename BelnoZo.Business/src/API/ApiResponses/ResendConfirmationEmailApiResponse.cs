/*
 * Wraps the reply to a resend-confirmation-email request. Beyond what the base reads, a successful
 * reply is loaded once more into an XmlDocument, which throws XmlException if the text is not
 * well-formed.
 */
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses
{
    public class ResendConfirmationEmailApiResponse : BaseApiResponse
    {
        public ResendConfirmationEmailApiResponse(int pStatus, string pMessage)
            : base(pStatus, pMessage)
        {

        }

        public ResendConfirmationEmailApiResponse(string pXml)
            : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(pXml);
            }
        }
    }
}
