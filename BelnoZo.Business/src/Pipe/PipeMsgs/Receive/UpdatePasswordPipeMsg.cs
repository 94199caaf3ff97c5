/*
 * Parses the header, sets Task to "UpdatePassword", then scans from the Body start tag for
 * NewPassword and SSLTunnelCertificate elements. Both values pass through unEscapeIllegalXml as
 * they are read and are exposed only through read-only properties. The class has no ToString
 * override, so they are not written back.
 */
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class UpdatePasswordPipeMsg : BasePipeMsg
    {
        protected string newPasswordElement = "";
        protected const string newPasswordTag = "NewPassword";
        protected string sslTunnelCertificateElement = "";
        protected const string sslTunnelCertificateTag = "SSLTunnelCertificate";
        public string NewPassword
        {
            get
            {
                return newPasswordElement;
            }
        }

        public string SSLTunnelCertificate
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(sslTunnelCertificateElement);
            }
        }

        public UpdatePasswordPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "UpdatePassword";
            XmlTextReader objReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            objReader.XmlResolver = null;
            objReader.ReadToDescendant(BasePipeMsg._strBodyTag);
            // A repeated element overwrites the earlier value, and a missing one leaves its field
            // empty.
            while (objReader.Read())
            {
                if (objReader.Name == newPasswordTag)
                {
                    newPasswordElement = Utilities.EscapeXml.unEscapeIllegalXml(objReader.ReadString());
                }
                else if (objReader.Name == sslTunnelCertificateTag)
                {
                    sslTunnelCertificateElement = Utilities.EscapeXml.unEscapeIllegalXml(objReader.ReadString());
                }
            }
        }
    }
}
