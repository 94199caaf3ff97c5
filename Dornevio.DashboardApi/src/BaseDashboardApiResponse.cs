/*
 * Represents a reply as a Status code and a Message. It is either parsed from the XML text the
 * client software sent or built directly from a code and a description. The parsing constructor
 * keeps the raw XML so toXml can return it unchanged. The other constructor leaves the XML empty,
 * so toXml rebuilds a Response document from Status and Message. Message is held HTML-encoded and
 * decoded on read.
 */
using System;
using System.Xml;
using System.Web;
using System.Text;

namespace Dornevio.DashboardApi
{
    public class BaseDashboardApiResponse : IDashboardApiResponse
    {
        internal const string _cstrRootTag = "Response";
        internal const string _cstrStatusTag = "Status";
        internal const string _cstrMessageTag = "Message";

        #region Constructor(s)

        /// <summary>
        /// Any failure while loading or reading the XML is caught, such as a missing Status element
        /// or non-numeric status text. The reply then gets Status -2 and a fixed message, but the
        /// raw XML is still stored.
        /// </summary>
        public BaseDashboardApiResponse(Guid pRequestId, string pXml)
        {
            _gidRequestId = pRequestId;
            _strXml = pXml;
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops external resources from being fetched while the document
                // loads.
                doc.XmlResolver = null;
                doc.LoadXml(pXml);
                // A bare name finds the root only if it is named Response. Otherwise root is null
                // and the next line throws into the catch.
                XmlNode root = doc.SelectSingleNode(_cstrRootTag);
                Status = Int32.Parse(root.SelectSingleNode(_cstrStatusTag).InnerText);
                Message = root.SelectSingleNode(_cstrMessageTag).InnerText;
            }
            catch (Exception)
            {
                Status = -2;
                Message = "Invalid response returned from the Dashboard Client Software";
            }
        }

        /// <summary>
        /// Leaves the stored XML empty, so toXml builds new XML from these values.
        /// </summary>
        public BaseDashboardApiResponse(int pCode, string pDescription, Guid pRequestId)
        {
            Status = pCode;
            Message = pDescription;
            RequestId = pRequestId;
        }

        #endregion Constructor(s)

        #region Member Variables

        private string _strXml = string.Empty;
        private Guid _gidRequestId = Guid.Empty;
        /// <summary>
        /// Stays -1 until a constructor sets it.
        /// </summary>
        private int _intStatusElement = -1;
        private string _strMessageElement = string.Empty;

        #endregion Member Variables

        #region Properties

        public int Status
        {
            get
            {
                return _intStatusElement;
            }
            set
            {
                _intStatusElement = value;
            }
        }

        public Guid RequestId
        {
            get
            {
                return _gidRequestId;
            }
            set
            {
                _gidRequestId = value;
            }
        }

        public bool Success
        {
            get
            {
                // For example, a Status element of 1 gives true, while 102 or -2 gives false.
                return Status == (int)ApiStatusCode.ApiSuccess;
            }
        }

        public string Message
        {
            get
            {
                // The setter encodes and the getter decodes, so reading Message returns the text
                // as it was set.
                return HttpUtility.HtmlDecode(_strMessageElement);
            }
            set
            {
                _strMessageElement = HttpUtility.HtmlEncode(value);
            }
        }
        #endregion Properties

        #region Public Methods

        #region toXml
        /// <summary>
        /// returns a well-formatted XML string, given the parameters of this particular API request.
        /// </summary>
        /// <returns>a well-formattted XML string.</returns>
        public string toXml()
        {
            if (!string.IsNullOrEmpty(_strXml)) /// if the XML was set in the constructor, return this
            {
                return _strXml;
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("<{0}>", _cstrRootTag);
                builder.Append(Environment.NewLine);
                builder.AppendFormat("<{0}>{1}</{0}>", _cstrStatusTag, Status);
                builder.Append(Environment.NewLine);
                // The stored message is already encoded, so markup characters in it stay as text.
                builder.AppendFormat("<{0}>{1}</{0}>", _cstrMessageTag, _strMessageElement);
                builder.Append(Environment.NewLine);
                builder.AppendFormat("</{0}>", _cstrRootTag);

                return builder.ToString();
            }
        }
        #endregion toXml

        #endregion Public Methods
    }
}
