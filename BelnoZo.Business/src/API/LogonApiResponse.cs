/*
 * Reads the session token from a successful logon reply and keeps the Response node as
 * ResponseXML; on failure both stay at their defaults, empty and null.
 */
using System;

namespace BelnoZo.Business.API
{
    public class LogonApiResponse : BaseApiResponse
    {
        protected const String _strTokenTag = "Token";

        protected String _strTokenElement = String.Empty;
        public String Token
        {
            get
            {
                return (_strTokenElement);
            }
        }

        public System.Xml.XmlNode ResponseXML { get; private set; }

        public LogonApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        public LogonApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                System.Xml.XmlNode rootNode = xmldoc.SelectSingleNode(LogonApiResponse._strRootTag);
                ResponseXML = rootNode;
                // The Token element is required on success; without it the constructor throws
                // instead of returning a response.
                _strTokenElement = Utilities.EscapeXml.unEscapeIllegalXml(rootNode.SelectSingleNode(LogonApiResponse._strTokenTag).InnerText);
            }
        }
    }
}
