/*
 * Reply listing file servers: after the base parse succeeds, each Fileserver node under
 * Response/Fileservers goes through CreateFileserverElement and every non-null result is appended
 * to the Fileservers list, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class GetFileserversApiResponse : BaseApiResponse
    {

        /// <summary>
        /// Created empty at construction and filled only by the XML constructor.
        /// </summary>
        protected List<BillingInfoFileserverElement> _lstFileserverElements = new List<BillingInfoFileserverElement>();
        public List<BillingInfoFileserverElement> Fileservers
        {
            get
            {
                return (_lstFileserverElements);
            }
        }

        protected const String _strFileserversTag = "Fileservers";
        protected const String _strFileserverTag = "Fileserver";
        private XmlNodeList _fileserversXmlNodes;

        public XmlNodeList FileserversXmlNodes
        {
            get { return _fileserversXmlNodes; }
            private set { _fileserversXmlNodes = value; }
        }

        public GetFileserversApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// Virtual so a subclass can build a derived element or return null to leave a node out of
        /// Fileservers.
        /// </summary>
        protected virtual BillingInfoFileserverElement CreateFileserverElement(XmlNode fsNode)
        {
            return new BillingInfoFileserverElement(fsNode);
        }

        public GetFileserversApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                XmlNode rootNode = xmldoc.SelectSingleNode(GetFileserversApiResponse._strRootTag);

                // Stays null when the reply is not a success, while Fileservers is then an empty
                // list.
                FileserversXmlNodes = rootNode.SelectNodes("Fileservers/Fileserver");
                foreach (XmlNode fsNode in FileserversXmlNodes)
                {
                    BillingInfoFileserverElement fsElem = CreateFileserverElement(fsNode);
                    if (fsElem != null)
                    {
                        _lstFileserverElements.Add(fsElem);
                    }
                }
            }
        }
    }
}
