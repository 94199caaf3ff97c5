/*
 * Turns an incoming message into four strings and back into text. Unlike the key message, it
 * streams the xml with an XmlTextReader and matches each node's name against the tag constants, so
 * an absent element leaves its field as it was instead of throwing. The properties keep escaped
 * text in the fields, and ToString writes them after the Body tag in a fixed order.
 */
using System;
using System.Xml;
namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    /// <summary>
    /// Reads the user name, the keys and the tunnel certificate from the Body. The element names
    /// differ from the property names: PrivateKey and SSLTunnelCert.
    /// </summary>
    public class UpdateServerInfoPipeMsg : API.ApiResponses.PipeMsgs.BasePipeMsg
    {
        /// <summary>
        /// Each field starts empty and stays empty when the Body lacks its element; it holds the
        /// escaped form set by its property.
        /// </summary>
        protected string userNameElement = "";
        protected const string userNameTag = "UserName";

        protected string plinkPrivateKeyElement = "";
        protected const string plinkPrivateKeyTag = "PrivateKey";

        protected string openSSHPrivateKeyElement = "";
        protected const string openSSHPrivateKeyTag = "OpenSSHPrivateKey";

        protected string stunnelCertificateElement = "";
        protected const string stunnelCertificateTag = "SSLTunnelCert";

        public string UserName
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(userNameElement);
            }
            set
            {
                userNameElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string PlinkPrivateKey
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(plinkPrivateKeyElement);
            }
            set
            {
                plinkPrivateKeyElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string OpenSSHPrivateKey
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(openSSHPrivateKeyElement);
            }
            set
            {
                openSSHPrivateKeyElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string STunnelCertificate
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(stunnelCertificateElement);
            }
            set
            {
                stunnelCertificateElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public UpdateServerInfoPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "UpdateServerInfo";

            XmlTextReader objReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            // With no resolver, external resources such as a DTD named in the text are not
            // fetched.
            objReader.XmlResolver = null;

            // The bool result is ignored. The loop starts past the first Body start tag but does
            // not stop at its end tag, so matching elements later in the document are read too.
            objReader.ReadToDescendant(BasePipeMsg._strBodyTag);

            while (objReader.Read())
            {
                // Unknown element names are skipped. If a tag appears twice, its last value is
                // kept.
                switch (objReader.Name)
                {
                    case userNameTag:
                        // ReadString takes the element's text and leaves the reader on its end
                        // tag, which the next Read steps past.
                        UserName = objReader.ReadString();
                        break;
                    case plinkPrivateKeyTag:
                        PlinkPrivateKey = objReader.ReadString();
                        break;
                    case openSSHPrivateKeyTag:
                        OpenSSHPrivateKey = objReader.ReadString();
                        break;
                    case stunnelCertificateTag:
                        STunnelCertificate = objReader.ReadString();
                        break;
                }
            }
        }

        public override string ToString()
        {
            string s = base.ToString();

            // The element names come from the tag constants' values, PrivateKey and SSLTunnelCert
            // included, so the output parses back through this constructor. The fields are already
            // escaped and are written unchanged.
            s = s.Insert(
                s.IndexOf(BasePipeMsg._strBodyTag) + BasePipeMsg._strBodyTag.Length + 1,
                "<UserName>" + userNameElement + "</UserName>" +
                "<PrivateKey>" + plinkPrivateKeyElement + "</PrivateKey>" +
                "<OpenSSHPrivateKey>" + openSSHPrivateKeyElement + "</OpenSSHPrivateKey>" +
                "<SSLTunnelCert>" + stunnelCertificateElement + "</SSLTunnelCert>");

            return s;
        }
    }
}
