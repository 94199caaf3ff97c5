/*
 * Builds a map from service type to that service's fields, one entry per Service element under
 * Response/Services whose Type names a member of the Service enum.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.API
{
    public class GetServiceStatusApiResponse : BaseApiResponse
    {
        private const string _strServicesTag = "Services";
        private const string _strServiceTag = "Service";
        private const string _strTypeTag = "Type";

        private Dictionary<Service, Dictionary<String, String>> _dicServices = new Dictionary<Service, Dictionary<String, String>>();
        public Dictionary<Service, Dictionary<String, String>> Services
        {
            get
            {
                return _dicServices;
            }
        }

        public GetServiceStatusApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        public GetServiceStatusApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                foreach (System.Xml.XmlNode serviceNode in xmldoc.SelectSingleNode(GetServiceStatusApiResponse._strRootTag).SelectSingleNode(_strServicesTag).SelectNodes(_strServiceTag))
                {
                    Dictionary<String, String> dicService = new Dictionary<string, string>();
                    // Each child becomes a name-to-trimmed-text pair; a repeated child name throws
                    // from Dictionary.Add.
                    foreach (System.Xml.XmlNode node in serviceNode)
                    {
                        dicService.Add(node.Name, Utilities.EscapeXml.unEscapeIllegalXml(node.InnerText).Trim());
                    }

                    // A service without a Type child throws KeyNotFoundException; IsDefined with a
                    // string matches member names only, case-sensitively, so unknown types are
                    // skipped, while two services of the same type throw on Add.
                    if (Enum.IsDefined(typeof(Service), dicService[_strTypeTag]))
                    {
                        _dicServices.Add((Service)Enum.Parse(typeof(Service), dicService[_strTypeTag]), dicService);
                    }
                }
            }
        }

    }
}
