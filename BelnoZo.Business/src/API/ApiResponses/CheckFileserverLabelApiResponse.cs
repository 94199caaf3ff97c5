/*
 * Parses the reply to a fileserver-label check and exposes the returned label. On success the
 * constructor loads the XML, finds the root element and copies the unescaped FileserverLabel text.
 * Otherwise the label stays empty.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API.ApiResponses
{
    public class CheckFileserverLabelApiResponse : BaseApiResponse
    {
        protected string _strFileserverLabelElement = string.Empty;

        public string FileserverLabel
        {
            get { return _strFileserverLabelElement; }
        }

        protected const string _strFileserverLabelTag = "FileserverLabel";

        // Two different constructors. Use the XML-based constructor normally.
        // Use the status and message based one for client-level errors.

        public CheckFileserverLabelApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage) {   
        }

        public CheckFileserverLabelApiResponse(String pXml) : base(pXml)
        {
            if (this.Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pXml);
                XmlNode root = doc.SelectSingleNode(_strRootTag);

                // If a successful reply has no FileserverLabel child, SelectSingleNode returns
                // null and this line throws out of the constructor.
                _strFileserverLabelElement = EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_strFileserverLabelTag).InnerText);
            }
        }
    }
}
