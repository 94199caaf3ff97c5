/*
 * Reads the folder share link from a reply after the base status check; FolderLink stays empty
 * when the reply is not a success.
 */
using System;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Share link for a folder, read from the FolderLink element despite the constant's PrideRia
    /// name.
    /// </summary>
    public class GetFolderLinkApiResponse : BaseApiResponse
    {
        protected const String _strPrideRiaTag = "FolderLink";

        /// <summary>
        /// Holds the unescaped element text.
        /// </summary>
        protected String _strFolderLinkElement = String.Empty;
        public String FolderLink
        {
            get
            {
                return (_strFolderLinkElement);
            }
        }

        public GetFolderLinkApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// On success the FolderLink element must sit directly under Response, otherwise the
        /// InnerText access throws out of the constructor.
        /// </summary>
        public GetFolderLinkApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                System.Xml.XmlNode rootNode = xmldoc.SelectSingleNode(GetFolderLinkApiResponse._strRootTag);
                _strFolderLinkElement = Utilities.EscapeXml.unEscapeIllegalXml(rootNode.SelectSingleNode(GetFolderLinkApiResponse._strPrideRiaTag).InnerText);
            }
        }
    }
}
