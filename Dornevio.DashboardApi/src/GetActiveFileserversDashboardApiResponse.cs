/*
 * Parses a GetActiveFileservers reply into a list of Fileserver objects, on top of the base Status
 * and Message parsing. The XML is loaded a second time only when the base class found Status 1. In
 * that case the list gets one entry per Fileserver element under Fileservers. A failed reply, or
 * one built from a code and a description, leaves the list empty.
 */
using System;
using System.Xml;
using System.Web;
using System.Collections.Generic;

namespace Dornevio.DashboardApi
{
    public class GetActiveFileserversDashboardApiResponse : BaseDashboardApiResponse
    {
        private const string _cstrFileserversTag = "Fileservers";
        private const string _cstrFileserverTag = "Fileserver";
        private const string _cstrNameTag = "Name";
        private const string _cstrLabelTag = "Label";
        private const string _cstrPathTag = "Path";
        private const string _cstrTypeTag = "Type";
        private const string _cstrReadOnlyTag = "ReadOnly";
        private List<Fileserver> _lstFileservers = new List<Fileserver>();

        public GetActiveFileserversDashboardApiResponse(Guid pRequestId, string pXml)
            : base(pRequestId, pXml)
        {
            if (this.Success) // got an XML response from the DCS...
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(pXml);
                    XmlNode root = doc.SelectSingleNode(_cstrRootTag);
                    XmlNode fileservers = root.SelectSingleNode(_cstrFileserversTag);
                    foreach (XmlNode fileserverNode in fileservers.SelectNodes(_cstrFileserverTag))
                    {
                        addFileserver(fileserverNode);
                    }
                }
                catch (Exception pE)
                {
                    // Unlike the base parser, this throws on a successful reply with a bad body
                    // instead of setting status -2. A missing Fileservers element, a missing
                    // field, or an unparsable Type or ReadOnly all cause the throw.
                    throw new Exception("Invalid response returned from the Dashboard Client Software", pE);
                }
            }
            else  // something went wrong at the DCS
            {
               // base class handles ...
            }
        }

        public GetActiveFileserversDashboardApiResponse(int pCode, string pDescription, Guid pRequestId)
            : base(pCode, pDescription, pRequestId)
        {
        }

        public List<Fileserver> Fileservers
        {
            get
            {
                return _lstFileservers;
            }
        }

        private void addFileserver(XmlNode pFileserverNode)
        {
            Fileserver objFS = new Fileserver();
            // Every field element must exist. A missing one makes SelectSingleNode return null,
            // and the read then throws.
            objFS.Name = HttpUtility.HtmlDecode(pFileserverNode.SelectSingleNode(_cstrNameTag).InnerText);
            objFS.Label = HttpUtility.HtmlDecode(pFileserverNode.SelectSingleNode(_cstrLabelTag).InnerText);
            objFS.Path = HttpUtility.HtmlDecode(pFileserverNode.SelectSingleNode(_cstrPathTag).InnerText);
            // Type must be an enum name or number, for example "PersonalFileserver" or "0".
            // ReadOnly must be "true" or "false" in any letter case.
            objFS.Type = (FileserverType)Enum.Parse(typeof(FileserverType), HttpUtility.HtmlDecode(pFileserverNode.SelectSingleNode(_cstrTypeTag).InnerText));
            objFS.ReadOnly = bool.Parse(pFileserverNode.SelectSingleNode(_cstrReadOnlyTag).InnerText);
            _lstFileservers.Add(objFS);
        }
    }
}
