/*
 * Received EndAccountTrial message that reads LocationId from the body. A missing LocationId
 * throws NullReferenceException out of the constructor, and the inherited ToString writes an empty
 * Body.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class EndAccountTrialPipeMsg : BasePipeMsg
    {
        protected const string locationIdTag = "LocationId";

        public string LocationId
        {
            get { return unEscapeIllegalXml(locationIdElement); }
            set { locationIdElement = escapeIllegalXml(value); }
        }

        protected string locationIdElement = "";

        public EndAccountTrialPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "EndAccountTrial";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            // This absolute path needs the message root to be PipeMsg.
            this.LocationId = xmlDoc.SelectSingleNode("/PipeMsg/Body/LocationId").InnerText;
        }
    }
}
