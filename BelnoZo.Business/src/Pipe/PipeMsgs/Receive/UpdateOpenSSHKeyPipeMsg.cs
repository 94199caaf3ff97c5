/*
 * Turns an incoming message into two key strings and back into text. The constructor loads the xml
 * into an XmlDocument, picks each Body element by an absolute path and stores it through the
 * properties. The fields keep the escaped form, so ToString can place them straight into the base
 * output.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    /// <summary>
    /// Reads the user key and the server host key from the Body. Both are required, and a missing
    /// element throws.
    /// </summary>
    public class UpdateOpenSSHKeyPipeMsg : API.ApiResponses.PipeMsgs.BasePipeMsg
    {
        /// <summary>
        /// Holds escaped text: the setter escapes and the getter unescapes, so the field can be
        /// written into XML as it stands.
        /// </summary>
        protected string openSSHKeyElement = "";
        protected const string openSSHKeyTag = "OpenSSHKey";

        protected string openSSHServerHostKeyElement = "";
        protected const string openSSHServerHostKeyTag = "OpenSSHServerHostKey";

        public string OpenSSHKey
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(openSSHKeyElement);
            }
            set
            {
                openSSHKeyElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string OpenSSHServerHostKey
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(openSSHServerHostKeyElement);
            }
            set
            {
                openSSHServerHostKeyElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public UpdateOpenSSHKeyPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "UpdateOpenSSHKey";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            objXmlDoc.LoadXml(xml);

            OpenSSHKey = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/OpenSSHKey").InnerText;

            OpenSSHServerHostKey = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/OpenSSHServerHostKey").InnerText;
        }

        public override string ToString()
        {
            string s = base.ToString();

            // Example: with the tag text Body and base output holding <Body>, IndexOf finds the B,
            // adding the length reaches the closing bracket, and the extra 1 steps past it, so the
            // keys come first inside Body.
            s = s.Insert(s.IndexOf(BasePipeMsg._strBodyTag) + BasePipeMsg._strBodyTag.Length + 1, "<OpenSSHKey>" + openSSHKeyElement + "</OpenSSHKey><OpenSSHServerHostKey>" + openSSHServerHostKeyElement + "</OpenSSHServerHostKey>");

            return s;
        }
    }
}
