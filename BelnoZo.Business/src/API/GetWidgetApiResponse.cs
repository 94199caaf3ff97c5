/*
 * Builds a widget API response from a status and message, or from reply XML. In the XML case the
 * base class reads the reply first, and only if it sets Success is the XML loaded again to copy
 * the WidgetLink child of the root node into WidgetUrl.
 */
using System.Xml;

using Utilities;

namespace BelnoZo.Business.API
{       
    public class GetWidgetApiResponse : BaseApiResponse
    {
        #region Declarations
        protected const string _strWidgetTag = "WidgetLink";
        /// <summary>
        /// Stays empty for the status constructor and for replies that are not successful.
        /// </summary>
        protected string _strWidgetUrlElement = string.Empty;
        #endregion

        #region Properties
        public string WidgetUrl { get { return _strWidgetUrlElement; } }
        #endregion

        #region Constructors
        public GetWidgetApiResponse(int pStatus, string pMessage)
            : base(pStatus, pMessage)
        {
        }

        public GetWidgetApiResponse(string pXml)
            : base(pXml)
        {

            if (Success)
            {
                XmlDocument _doc = new XmlDocument();
                // With a null XmlResolver, the loader does not fetch external DTDs or entities
                // named in the reply.
                _doc.XmlResolver = null;
                _doc.LoadXml(pXml);

                //Select node
                XmlNode node = _doc.SelectSingleNode(_strRootTag);

                //Set widget url
                _strWidgetUrlElement = EscapeXml.unEscapeIllegalXml(node.SelectSingleNode(_strWidgetTag).InnerText);
            }
        }
        #endregion
    }
}
