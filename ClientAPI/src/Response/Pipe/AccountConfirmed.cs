/*
 * A pipe message whose body carries nothing of its own, so all of its data is the header. Given a
 * null node, the internal constructor builds the message from its arguments with Task fixed to
 * AccountConfirmed. Given a node, the base parses the header and the arguments are ignored.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    public class AccountConfirmed : PipeMessage
    {
        internal AccountConfirmed(String accountName, String password,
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
                Task = PipeMessageType.AccountConfirmed;
            }
        }

        public AccountConfirmed(XmlNode pipeMsg) : base(pipeMsg)
        {
        }
    }
}
