/*
 * Reads header image, header colour and link colour from the ThemeSettings element of a successful
 * reply, keeping the Response node for callers; every value stays empty when the reply fails or
 * has no ThemeSettings.
 */
using System;

namespace BelnoZo.Business.API
{
    public class GetThemeApiResponse : BaseApiResponse
    {

        protected const String _strThemeSettingsTag = "ThemeSettings";
        protected const String _strHeaderImageTag = "HeaderImage";
        protected const String _strHeaderColorTag = "HeaderColor";
        protected const String _strLinkColorTag = "LinkColor";

        protected String _strHeaderImageElement = String.Empty;
        public String HeaderImage
        {
            get
            {
                return (_strHeaderImageElement);
            }
        }

        protected String _strHeaderColorElement = String.Empty;
        public String HeaderColor
        {
            get
            {
                return (_strHeaderColorElement);
            }
        }

        protected String _strLinkColorElement = String.Empty;
        public String LinkColor
        {
            get
            {
                return (_strLinkColorElement);
            }
        }

        /// <summary>
        /// Null unless the reply was a success.
        /// </summary>
        private System.Xml.XmlNode _responseXml;
        public System.Xml.XmlNode ResponseXml
        {
            get
            {
                return _responseXml;
            }
        }

        public GetThemeApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// ThemeSettings itself is optional, but once present its HeaderColor, LinkColor and
        /// HeaderImage children are required: a missing one makes the InnerText access throw out of
        /// the constructor.
        /// </summary>
        public GetThemeApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                System.Xml.XmlNode rootNode = xmldoc.SelectSingleNode(GetThemeApiResponse._strRootTag);
                _responseXml = rootNode;
                System.Xml.XmlNode themeSettingsNode = rootNode.SelectSingleNode(_strThemeSettingsTag);

                if (themeSettingsNode != null)
                {
                    // Each value is unescaped before it is stored, so the properties return the
                    // plain text.
                    _strHeaderColorElement = Utilities.EscapeXml.unEscapeIllegalXml(themeSettingsNode.SelectSingleNode(_strHeaderColorTag).InnerText);
                    _strLinkColorElement = Utilities.EscapeXml.unEscapeIllegalXml(themeSettingsNode.SelectSingleNode(_strLinkColorTag).InnerText);
                    _strHeaderImageElement = Utilities.EscapeXml.unEscapeIllegalXml(themeSettingsNode.SelectSingleNode(_strHeaderImageTag).InnerText);
                }
            }
        }
    }
}
