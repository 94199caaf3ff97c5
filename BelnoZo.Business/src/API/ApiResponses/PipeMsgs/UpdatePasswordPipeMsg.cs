/*
 * Received UpdatePassword message that takes the SSLTunnelCertificateHash body element into a
 * read-only property. Only the header and this one element are read, and the inherited ToString
 * writes an empty Body.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class UpdatePasswordPipeMsg : BasePipeMsg
    {
        protected const string sslTunnelCertificateTag = "SSLTunnelCertificateHash";

        public string SSLTunnelCertificate
        {
            get { return unEscapeIllegalXml(sslTunnelCertificateElement); } 
        }

        protected string sslTunnelCertificateElement = "";

        public UpdatePasswordPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "UpdatePassword";

            XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
            reader.XmlResolver = null;

            reader.ReadToDescendant(_strBodyTag);

            while (reader.Read())
            {
                if (reader.Name == sslTunnelCertificateTag)
                {
                    // The field is written directly rather than through a setter. Each later
                    // SSLTunnelCertificateHash element replaces the previous value.
                    sslTunnelCertificateElement = unEscapeIllegalXml(reader.ReadString());
                }
            }
        }
    }
}
