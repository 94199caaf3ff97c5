/*
 * Builds dashboard API response XML by string concatenation. The abstract base holds the status
 * code and an HTML-encoded message and writes the Response envelope. It then asks the subclass for
 * its body through getBodyXml and appends that body when it is not empty. Error and success
 * responses add no body, the fileserver list response adds a Fileservers block, and the PrideRia
 * response adds its value only on success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using Logging;


namespace BelnoZo.Business.DashboardApi
{
    public abstract class BaseDashboardApiResponse : IDashboardApiResponse
    {
        private const string _cstrMessageTag = "Message";
        private const string _cstrStatusTag = "Status";
        private const string _cstrRootTag = "Response";


        private Guid _gidRequestIdElement = Guid.Empty;
        private string _strMessageElement = string.Empty;
        /// <summary>
        /// Success compares this value against ApiStatusCode.ApiSuccess. The constructor always
        /// sets it, and the Status setter can change it later.
        /// </summary>
        private int _intStatusElement = -1;

        public BaseDashboardApiResponse(Guid pRequestId, int pStatus)
        {
            _intStatusElement = pStatus;
            _gidRequestIdElement = pRequestId;
        }


        public bool Success
        {
            get
            {
                return (_intStatusElement == (int) ApiStatusCode.ApiSuccess);
            }
        }

        /// <summary>
        /// Status and Message are write-only; their values leave the object only through toXml.
        /// </summary>
        public int Status
        {
            set { _intStatusElement = value; }
        }

        public string Message
        {
            // Encoding at set time lets toXml insert the text directly; a value such as a<b is
            // stored as a&lt;b.
            set { _strMessageElement = HttpUtility.HtmlEncode(value); }
        }

        /// <summary>
        /// RequestId is kept for the caller but is not written into the XML by toXml.
        /// </summary>
        public Guid RequestId
        {
            get { return _gidRequestIdElement; }
        }

        /// <summary>
        /// Built by string concatenation with no XML writer, so every value must already be
        /// encoded. Message and PrideRia are encoded by their setters, and fileserver values are
        /// encoded in getBodyXml.
        /// </summary>
        public string toXml()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}>", _cstrRootTag);
            sb.AppendFormat("<{0}>{1}</{0}>", _cstrStatusTag, _intStatusElement);
            sb.AppendFormat("<{0}>{1}</{0}>", _cstrMessageTag, _strMessageElement);
            string strBody = this.getBodyXml();
            // For example, an ErrorDashboardApiResponse with status 3 and message Bad gives
            // <Response><Status>3</Status><Message>Bad</Message></Response>.
            if (!String.IsNullOrEmpty(strBody))
            {
                sb.Append(strBody);
            }
            sb.AppendFormat("</{0}>", _cstrRootTag);
            return sb.ToString();
        }

        protected abstract string getBodyXml();


    }


    public class ErrorDashboardApiResponse : BaseDashboardApiResponse
    {
        public ErrorDashboardApiResponse(Guid pRequestId, int pStatus, string pMessage)
            : base(pRequestId, pStatus)
        {
            this.Message = pMessage;
        }

        public ErrorDashboardApiResponse(Guid pRequestId, ApiStatusCode pStatus, string pMessage)
            : base(pRequestId, (int)pStatus)
        {
            this.Message = pMessage;
        }

        protected override string getBodyXml()
        {
            return String.Empty;
        }
    }

    public class SuccessDashboardApiResponse : BaseDashboardApiResponse
    {
        public SuccessDashboardApiResponse(Guid pRequestId)
            : base(pRequestId, (int)ApiStatusCode.ApiSuccess)
        {

        }

        protected override string getBodyXml()
        {
            return String.Empty;
        }
    }

    public class GetActiveFileserversDashboardApiResponse : BaseDashboardApiResponse
    {
        private const string _cstrFileserversTag = "Fileservers";
        private const string _cstrFileserverTag = "Fileserver";
        private const string _cstrNameTag = "Name";
        private const string _cstrLabelTag = "Label";
        private const string _cstrPathTag = "Path";
        private const string _cstrTypeTag = "Type";
        private const string _cstrReadOnlyTag = "ReadOnly";
        private const string _cstrRWPathTag = "RWPath";

        private List<Dictionary<string, string>> _lstFileservers = new List<Dictionary<string, string>>();

        public GetActiveFileserversDashboardApiResponse(Guid pRequestId, int pStatus)
            : base(pRequestId, pStatus)
        {
        }

        /// <summary>
        /// Adds one entry whose values are stored raw and encoded later in getBodyXml. Type is
        /// always TeamFileserver, and ReadOnly is stored as True or False. Path receives
        /// pCurrentPath and RWPath receives pPath.
        /// </summary>
        public void addFileserver(string pName, string pLabel, string pCurrentPath, bool pReadOnly, string pPath)
        {
            Dictionary<string, string> dictFileserver = new Dictionary<string, string>();
            
            dictFileserver.Add(_cstrNameTag, pName);
            dictFileserver.Add(_cstrLabelTag, pLabel);
            dictFileserver.Add(_cstrPathTag, pCurrentPath);
            dictFileserver.Add(_cstrTypeTag, "TeamFileserver");
            dictFileserver.Add(_cstrReadOnlyTag, pReadOnly.ToString());
            dictFileserver.Add(_cstrRWPathTag, pPath);
            _lstFileservers.Add(dictFileserver);
        }

        protected override string getBodyXml()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            xmlBuilder.AppendFormat("<{0}>", _cstrFileserversTag);
            foreach (Dictionary<string, string> fileserver in _lstFileservers)
            {
                xmlBuilder.AppendFormat("<{0}>", _cstrFileserverTag);

                // Each key becomes the element name, so only the fixed tag constants ever become
                // element names, while the values are HTML-encoded. With no fileservers added, the
                // body is still <Fileservers></Fileservers>.
                foreach (string key in fileserver.Keys)
                {
                    string sValue = HttpUtility.HtmlEncode(fileserver[key]);
                    xmlBuilder.AppendFormat("<{0}>{1}</{0}>", key, sValue);
                }

                xmlBuilder.AppendFormat("</{0}>", _cstrFileserverTag);
            }
            xmlBuilder.AppendFormat("</{0}>", _cstrFileserversTag);

            return xmlBuilder.ToString();
        }
    }

    public class GetPrideRiaDashboardApiResponse : BaseDashboardApiResponse
    {
        private const string _cstrPrideRiaTag = "PrideRia";

        private string _strPrideRiaElement = string.Empty;

        public GetPrideRiaDashboardApiResponse(Guid pRequestId, int pStatus)
            : base(pRequestId, pStatus)
        {

        }

        public GetPrideRiaDashboardApiResponse(Guid pRequestId, int pStatus, string pPrideRia)
            : base(pRequestId, pStatus)
        {
            PrideRia = pPrideRia;
        }

        public string PrideRia
        {
            set { _strPrideRiaElement = HttpUtility.HtmlEncode(value); }
        }

        /// <summary>
        /// On a non-success status the PrideRia element is left out even if a value was set,
        /// leaving only Status and Message.
        /// </summary>
        protected override string getBodyXml()
        {
            if (this.Success)
            {
                return String.Format("<{0}>{1}</{0}>", _cstrPrideRiaTag, _strPrideRiaElement);
            }
            else
            {
                return String.Empty;
            }
        }
    }

  

}
