using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class StartAccountTrialPipeMsg : BasePipeMsg
    {
        protected const string trialExpiryDstampInSecondsTag = "TrialExpiryDstampInSeconds";
        protected const string locationIdTag = "LocationId";

        protected double trialExpiryDstampInSecondsElement;
        /// <summary>
        /// Computed on each read by passing the stored seconds to UnixTimeToDateTime. It has no
        /// setter, so only the constructor decides its value.
        /// </summary>
        public DateTime TrialExpiryDstamp
        {
            get { return Utilities.UnixTimeStamp.UnixTimeToDateTime(trialExpiryDstampInSecondsElement); }
        }

        public string LocationId
        {
            get { return unEscapeIllegalXml(locationIdElement); }
            set { locationIdElement = escapeIllegalXml(value); }
        }

        protected string locationIdElement = "";

        public StartAccountTrialPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "StartAccountTrial";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            this.LocationId = xmlDoc.SelectSingleNode("/PipeMsg/Body/LocationId").InnerText;
            this.trialExpiryDstampInSecondsElement = Convert.ToDouble(xmlDoc.SelectSingleNode("/PipeMsg/Body/TrialExpiryDstampInSeconds").InnerText);
        }
    }
}
