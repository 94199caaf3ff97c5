/*
 * Passes the XML to API.ApiResponses.PipeMsgs.BasePipeMsg, sets Task to "SendLogFiles", then
 * parses the XML again to read the body's LocationId and MaxLogFileAge. LocationId is required and
 * throws if absent, while MaxLogFileAge falls back to 0.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class SendLogFilesPipeMsg : API.ApiResponses.PipeMsgs.BasePipeMsg
    {
        protected string locationIdElement = "";
        protected const string locationIdTag = "LocationId";

        protected int maxLogFileAgeElement = 0;
        protected const string maxLogFileAgeTag = "MaxLogFileAge";

        public string LocationId
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(locationIdElement);
            }
            set
            {
                locationIdElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public int MaxLogFileAge
        {
            get
            {
                return maxLogFileAgeElement;
            }
            set
            {
                maxLogFileAgeElement = value;
            }
        }

        public SendLogFilesPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "SendLogFiles";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            objXmlDoc.LoadXml(xml);

            LocationId = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/LocationId").InnerText;
            try
            {
                // Convert.ToInt16 limits the value to -32768..32767; a missing element,
                // non-numeric text or a value such as 40000 throws, and the catch stores 0.
                MaxLogFileAge = Convert.ToInt16(objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/MaxLogFileAge").InnerText);
            }
            catch (Exception)
            {
                MaxLogFileAge = 0;
            }
        }
    }
}
