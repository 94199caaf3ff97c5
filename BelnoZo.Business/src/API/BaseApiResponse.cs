/*
 * Base for the API reply types: parses the Status and Message children of the Response element and
 * turns any parse failure into a reported server error instead of an exception. Subclasses chain
 * to one of its constructors, then read their own elements only when Success is true. Message is
 * stored escaped and returned unescaped.
 */
using ErrorHandling;
using DaldeNor;
using System;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class BaseApiResponse
    {


        internal const string _strRootTag = "Response";
        internal const string _strStatusTag = "Status";
        internal const string _strMessageTag = "Message";

        private Int32 _intStatusElement = -1;
        public Int32 Status
        {
            get
            {
                return (_intStatusElement);
            }
            set
            {
                _intStatusElement = value;
            }
        }

        /// <summary>
        /// True only when Status equals the ApiSuccess code.
        /// </summary>
        public Boolean Success
        {
            get
            {
                return (Status == (int)ApiStatusCode.ApiSuccess);
            }
        }

        private String _strMessageElement = String.Empty;
        public String Message
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strMessageElement);
            }
            set
            {
                _strMessageElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        /// <summary>
        /// Malformed XML, a missing Response, Status or Message element, or a non-integer status
        /// all land in the catch, which logs the raw XML and sets the general server error code and
        /// message.
        /// </summary>
        public BaseApiResponse(String pXml)
        {
            try
            {
                XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                XmlNode rootNode = xmldoc.SelectSingleNode(_strRootTag);
                _intStatusElement = Int32.Parse(rootNode.SelectSingleNode(_strStatusTag).InnerText);
                _strMessageElement = rootNode.SelectSingleNode(_strMessageTag).InnerText;
            }
            catch (System.Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.ServerResponseInvalid, String.Format("Creating a new BaseApiResponse failed! Tried using Xml:{0}", pXml), ex);

                Status = (Int32)Errors.GeneralServerError;
                Message = "There is a problem on the server. Please try again, or contact the helpdesk.";
            }

        }

        public BaseApiResponse(Int32 pCode, String pDescription)
        {
            Status = pCode;
            Message = pDescription;
        }
    }
}
