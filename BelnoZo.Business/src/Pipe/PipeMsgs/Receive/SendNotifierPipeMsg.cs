/*
 * Parses the header, sets Task to "SendNotifier", then loads the XML again and reads three
 * required body elements: LocationId, Message and URL. Each is stored escaped through its setter
 * and unescaped by its getter. A missing element throws out of the constructor after the header
 * has been read. There is no ToString override, so these body values are not serialized.
 */
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class SendNotifierPipeMsg : BasePipeMsg
    {
        protected string locationIdElement = "";
        protected const string locationIdTag = "LocationId";

        protected string messageElement = "";
        protected const string messageTag = "Message";

        protected string urlElement = "";
        protected const string urlTag = "URL";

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

        public string Message
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(messageElement);
            }
            set
            {
                messageElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string URL
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(urlElement);
            }
            set
            {
                urlElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public SendNotifierPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "SendNotifier";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            // XmlResolver is cleared before LoadXml so that external entities named in the text
            // are not resolved.
            objXmlDoc.LoadXml(xml);

            LocationId = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/LocationId").InnerText;
            Message = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/Message").InnerText;
            URL = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/URL").InnerText;
        }
    }
}
