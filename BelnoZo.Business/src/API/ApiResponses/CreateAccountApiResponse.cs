/*
 * Reads the reply to account creation. It keeps the root XML node for later use and extracts the
 * unescaped Token. Both stay null when the reply failed or the status/message constructor was
 * used.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API.ApiResponses
{
    public class CreateAccountApiResponse : BaseApiResponse
    {
        public XmlNode ResponseXML { get; private set; }

        public string Token { get; private set; }

        protected const string _strTokenTag = "Token";

        // Two different constructors. Use the XML-based constructor normally.
        // Use the status and message based one for client-level errors.

        public CreateAccountApiResponse(Int32 pStatus, String pMessage)
            : base(pStatus, pMessage)
        {
        }

        public CreateAccountApiResponse(String pXml)
            : base(pXml)
        {
            if (this.Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pXml);
                XmlNode root = doc.SelectSingleNode(_strRootTag);
                
                ResponseXML = root;

                // If a successful reply has no Token element, this throws out of the constructor.
                Token = EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_strTokenTag).InnerText);
            }
        }
    }
}
