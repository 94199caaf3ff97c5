/*
 * A pipe message carrying account contact details. The XML constructor reads eight texts, Email
 * through Telephone, each from its own element directly under Body. Given a null node, the
 * internal constructor builds a header-only message from its arguments with Task fixed to
 * UpdateAccountInfo and leaves all eight properties null.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe {
    public class UpdateAccountInfo : PipeMessage {
        protected const string emailTag = "Email";
        protected const string nameTag = "Name";
        protected const string addressTag = "Address";
        protected const string cityTag = "City";
        protected const string zipTag = "Zip";
        protected const string stateTag = "State";
        protected const string countryTag = "Country";
        protected const string telephoneTag = "Telephone";

        public string Email { get; private set; }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public string City { get; private set; }

        public string Zip { get; private set; }

        public string State { get; private set; }

        public string Country { get; private set; }

        public string Telephone { get; private set; }

        internal UpdateAccountInfo(String accountName, String password,
            Guid locationID, Version clientVersion, DateTime creationTimeStamp, XmlNode pipeMsg) :
            base(pipeMsg) {
            // With a null node the base constructor returns before reading anything, so these
            // assignments are the only thing that fills the header.
            if (pipeMsg == null)
            {
                this.AccountName = accountName;
                this.Password = password;
                this.LocationID = locationID;
                this.ClientVersion = clientVersion;
                this.CreationTimeStamp = creationTimeStamp;
                this.AccountName = accountName;
                Task = PipeMessageType.UpdateAccountInfo;
            }
        }

        /// <summary>
        /// The node must not be null: the base skips a null node, and the first SelectSingleNode
        /// below then throws. All eight elements must be present, because a missing one throws on
        /// InnerText; an empty element gives an empty string.
        /// </summary>
        public UpdateAccountInfo(XmlNode pipeMsg): base(pipeMsg) {

            Email = pipeMsg.SelectSingleNode(BodyTag + "/" + emailTag).InnerText;

            Name = pipeMsg.SelectSingleNode(BodyTag + "/" + nameTag).InnerText;

            Address = pipeMsg.SelectSingleNode(BodyTag + "/" + addressTag).InnerText;

            City = pipeMsg.SelectSingleNode(BodyTag + "/" + cityTag).InnerText;

            Zip = pipeMsg.SelectSingleNode(BodyTag + "/" + zipTag).InnerText;

            State = pipeMsg.SelectSingleNode(BodyTag + "/" + stateTag).InnerText;

            Country = pipeMsg.SelectSingleNode(BodyTag + "/" + countryTag).InnerText;

            Telephone = pipeMsg.SelectSingleNode(BodyTag + "/" + telephoneTag).InnerText;
        }
    }
}
