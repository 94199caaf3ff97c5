/*
 * Parses the header, sets Task to "StartAccountTrial", then reads the required body LocationId and
 * TrialExpiryDstampInSeconds. The expiry is kept as a number of seconds and turned into a DateTime
 * by UnixTimeStamp.UnixTimeToDateTime on each read of TrialExpiryDstamp, which has no setter.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class StartAccountTrialPipeMsg : BasePipeMsg
    {
        protected double trialExpiryDstampInSecondsElement = 0;
        protected const string trialExpiryDstampInSecondsTag = "TrialExpiryDstampInSeconds";

        public DateTime TrialExpiryDstamp
        {
            get
            {
                return UnixTimeStamp.UnixTimeToDateTime(trialExpiryDstampInSecondsElement);
            }
        }

        protected string locationIdElement = "";
        protected const string locationIdTag = "LocationId";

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

        public StartAccountTrialPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "StartAccountTrial";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            objXmlDoc.LoadXml(xml);

            LocationId = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/LocationId").InnerText;
            trialExpiryDstampInSecondsElement = Convert.ToDouble(objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/TrialExpiryDstampInSeconds").InnerText);
        }
    }
}
