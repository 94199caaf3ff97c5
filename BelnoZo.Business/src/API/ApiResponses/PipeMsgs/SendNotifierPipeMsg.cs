/*
 * Received SendNotifier message that takes LocationId, Message and URL from the body and stores
 * each through its escaping setter. All three elements are required: a missing one throws
 * NullReferenceException out of the constructor. With no ToString override, writing the message
 * out again gives the base header and an empty Body.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class SendNotifierPipeMsg : BasePipeMsg
    {
        protected const string locationIdTag = "LocationId";
        protected const string messageTag = "Message";
        protected const string urlTag = "URL";

        /// <summary>
        /// The getters return unescaped text; the backing fields keep the escaped form.
        /// </summary>
        public string LocationId
        {
            get { return unEscapeIllegalXml(locationIdElement); }
            set { locationIdElement = escapeIllegalXml(value); }
        }

        public string Message
        {
            get { return unEscapeIllegalXml(messageElement); }
            set { messageElement = escapeIllegalXml(value); }
        }

        public string URL
        {
            get { return unEscapeIllegalXml(urlElement); }
            set { urlElement = escapeIllegalXml(value); }
        }

        protected string locationIdElement = "";
        protected string messageElement = "";
        protected string urlElement = "";

        public SendNotifierPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "SendNotifier";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            this.LocationId = xmlDoc.SelectSingleNode("/PipeMsg/Body/LocationId").InnerText;
            this.Message = xmlDoc.SelectSingleNode("/PipeMsg/Body/Message").InnerText;
            this.URL = xmlDoc.SelectSingleNode("/PipeMsg/Body/URL").InnerText;
        }
    }
}
