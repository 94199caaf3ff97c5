/*
 * File server reply: after the base parse succeeds it keeps the Response node and the Fileserver
 * nodes under its Fileservers child, and wraps the first node for which CreateFileserverElement
 * returns an element as Fileserver. The Fileservers property rebuilds a list covering every node
 * each time it is read.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class GetFileserverInfoApiResponse : BaseApiResponse
    {
        protected const String _strFileserversTag = "Fileservers";
        protected const String _strFileserverTag = "Fileserver";

        public XmlNode ResponseXML { get; private set; }
        public XmlNodeList FileserversXmlNodes { get; private set; }

        private ExtendedInfoFileserverElement _fileserver;

        protected ExtendedInfoFileserverElement CreateFileserverElement(XmlNode fsNode)
        {
            return new ExtendedInfoFileserverElement(fsNode);
        }
        public GetFileserverInfoApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        public GetFileserverInfoApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(pXml);
                ResponseXML = xmldoc.SelectSingleNode(GetFileserverInfoApiResponse._strRootTag);
                // The path is relative to Response; with no matching nodes the list is empty and
                // Fileserver stays null.
                FileserversXmlNodes = ResponseXML.SelectNodes("Fileservers/Fileserver");
                foreach (XmlNode fsNode in FileserversXmlNodes)
                {
                    // CreateFileserverElement always returns a new element, so the first node is
                    // the one kept.
                    ExtendedInfoFileserverElement fsElem = CreateFileserverElement(fsNode);
                    if (fsElem != null)
                    {
                        _fileserver = fsElem;
                        break;
                    }
                }
            }
        }

        public ExtendedInfoFileserverElement Fileserver
        {
            get { return (this._fileserver); }
        }

        // Added: every file server of the reply, as the presentation's workspace import controllers (068) list them.
        public System.Collections.Generic.List<FileserverElement> Fileservers
        {
            get
            {
                // A fresh list of new elements per read, so changes to it are not kept; it is
                // empty when the reply was not a success.
                var lst = new System.Collections.Generic.List<FileserverElement>();
                if (FileserversXmlNodes != null)
                    foreach (XmlNode fsNode in FileserversXmlNodes)
                        lst.Add(new FileserverElement(fsNode));
                return lst;
            }
        }

        public class FileserverElement : ExtendedInfoFileserverElement
        {
            public FileserverElement(XmlNode pNode) : base(pNode) { }
        }
    }
}
