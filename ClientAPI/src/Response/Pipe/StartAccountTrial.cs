/*
 * A pipe message whose body carries a location Guid and a trial expiry given in seconds. The XML
 * constructor parses both and leaves either one at its default when its text does not parse. Given
 * a null node, the internal constructor builds a header-only message from its arguments, with Task
 * fixed to StartAccountTrial and both body values at their defaults.
 */
using System;
using System.Xml;
using DaldeNor;

namespace ClientAPI.Response.Pipe
{
    public class StartAccountTrial : PipeMessage
    {
        private const string LocationIdTag = "LocationId";
        private const string TrialExpiryDstampInSecondsTag = "TrialExpiryDstampInSeconds";

        public Guid AccountLocationId { get; private set; } = Guid.Empty;
        public DateTime TrialExpiryDstamp { get; private set; } = DateTime.MinValue;

        internal StartAccountTrial(String accountName, String password,
            Guid locationID, Version clientVersion, DateTime creationTimeStamp, XmlNode pipeMsg) :
            base(pipeMsg)
        {
            if (pipeMsg == null)
            {
                this.AccountName = accountName;
                this.Password = password;
                this.LocationID = locationID;
                this.ClientVersion = clientVersion;
                this.CreationTimeStamp = creationTimeStamp;
                this.AccountName = accountName;
                Task = PipeMessageType.StartAccountTrial;
            }
        }

        public StartAccountTrial(XmlNode pipeMsg) : base(pipeMsg)
        {
            Guid locationId;
            //Check parse
            if (Guid.TryParse(pipeMsg.SelectSingleNode(BodyTag + "/" + LocationIdTag).InnerText, out locationId))
            {
                AccountLocationId = locationId;
            }

            double trialExpiry;
            //Check parse
            if (double.TryParse(pipeMsg.SelectSingleNode(BodyTag + "/" + TrialExpiryDstampInSecondsTag).InnerText,
                out trialExpiry))
            {
                TrialExpiryDstamp = UnixTimeStamp.UnixTimeToDateTime(trialExpiry);
            }
        }
    }
}
