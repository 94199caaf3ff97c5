/*
 * A pipe message whose body holds one location Guid, which is read into AccountLocationId. Given a
 * null node, the internal constructor instead builds a header-only message from its arguments,
 * with Task fixed to EndAccountTrial.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    public class EndAccountTrial : PipeMessage
    {
        private const string locationIdTag = "LocationId";

        public Guid AccountLocationId { get; private set; } = Guid.Empty;

        internal EndAccountTrial(String accountName, String password,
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
                Task = PipeMessageType.EndAccountTrial;
            }
        }

        public EndAccountTrial(XmlNode pipeMsg) : base(pipeMsg)
        {

            Guid locationId;
            //Check parse
            if (Guid.TryParse(pipeMsg.SelectSingleNode(BodyTag + "/" + locationIdTag).InnerText, out locationId))
            {
                AccountLocationId = locationId;
            }
        }
    }
}
