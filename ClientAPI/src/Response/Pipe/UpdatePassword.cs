/*
 * A pipe message whose body carries one text, read from the SSLTunnelCertificateHash element into
 * SSLTunnelCertificate. Given a null node, the internal constructor builds a header-only message
 * from its arguments, with Task fixed to UpdatePassword.
 */
using System;
using System.Xml;

namespace ClientAPI.Response.Pipe
{
    public class UpdatePassword : PipeMessage
    {
        private const string sslTunnelCertificateTag = "SSLTunnelCertificateHash";

        public string SSLTunnelCertificate { get; private set; }

        internal UpdatePassword(String accountName, String password,
            Guid locationID, Version clientVersion, DateTime creationTimeStamp, XmlNode pipeMsg) :
            base(pipeMsg) {
            if (pipeMsg == null)
            {
                this.AccountName = accountName;
                this.Password = password;
                this.LocationID = locationID;
                this.ClientVersion = clientVersion;
                this.CreationTimeStamp = creationTimeStamp;
                this.AccountName = accountName;
                Task = PipeMessageType.UpdatePassword;
            }
        }

        public UpdatePassword(XmlNode pipeMsg) : base(pipeMsg) {
            // The element must exist under Body; a missing one throws a NullReferenceException out
            // of the constructor.
            SSLTunnelCertificate = pipeMsg.SelectSingleNode(BodyTag + "/" + sslTunnelCertificateTag).InnerText;
        }
    }
}
