using System;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Share link for a file, read from the PrideRia element under Response.
    /// </summary>
    public class GetPrideRiaApiResponse : BaseApiResponse
    {
        protected const String _strPrideRiaTag = "PrideRia";

        protected String _strPrideRiaElement = String.Empty;
        public String PrideRia
        {
            get
            {
                return (_strPrideRiaElement);
            }
        }

        public GetPrideRiaApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// On success a missing PrideRia element throws out of the constructor; on failure PrideRia
        /// stays empty.
        /// </summary>
        public GetPrideRiaApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                System.Xml.XmlNode rootNode = xmldoc.SelectSingleNode(GetPrideRiaApiResponse._strRootTag);
                _strPrideRiaElement = Utilities.EscapeXml.unEscapeIllegalXml(rootNode.SelectSingleNode(GetPrideRiaApiResponse._strPrideRiaTag).InnerText);
            }
        }
    }
}
