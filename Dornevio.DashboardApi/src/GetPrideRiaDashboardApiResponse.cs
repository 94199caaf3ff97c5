using System;
using System.Xml;
using System.Web;

namespace Dornevio.DashboardApi
{
    /// <summary>
    /// Reply to GetPrideRia that also carries the link text from a PrideRia element.
    /// </summary>
    public class GetPrideRiaDashboardApiResponse : BaseDashboardApiResponse
    {
        private const string _cstrPrideRiaTag = "PrideRia";
        private string _strPrideRiaElement = string.Empty;

        public GetPrideRiaDashboardApiResponse(Guid pRequestId, string pXml)
            : base(pRequestId, pXml)
        {
            // The link is read only when Status is success; a failed reply keeps PrideRia empty.
            if (this.Success) // got an XML response from the DCS...
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(pXml);
                    XmlNode root = doc.SelectSingleNode(_cstrRootTag);
                    this.PrideRia = root.SelectSingleNode(_cstrPrideRiaTag).InnerText;
                }
                catch (Exception pE)
                {
                    // Unlike the base class, a successful reply that has no PrideRia throws
                    // instead of becoming status -2.
                    throw new Exception("Invalid response returned from the Dashboard Client Software", pE);
                }
            }
            else  // something went wrong at the DCS
            {
                // base class handles ...
            }
        }

        public GetPrideRiaDashboardApiResponse(int pCode, string pDescription, Guid pRequestId)
            : base(pCode, pDescription, pRequestId)
        {
        }
        public string PrideRia
        {
            get
            {
                return HttpUtility.HtmlDecode(_strPrideRiaElement);
            }
            set
            {
                _strPrideRiaElement = HttpUtility.HtmlEncode(value);
            }
        }
    }
}
