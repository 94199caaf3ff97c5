/*
 * Parses and produces the response to a get-account-status request, which carries Status and Email
 * inside Body. The base class parses or builds the header. The XML constructor scans the body for
 * both fields in any order, and ToString inserts them, kept escaped, after the opening Body tag of
 * the base output.
 */
using System;
using System.Text;
using Utilities;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class GetAccountStatusPipeMsgResponse : BasePipeMsgResponse
    {
        protected const string
            statusTag = "Status",
            emailTag = "Email";

        protected string statusElement = "";
        protected string emailElement = "";

        public string Status
        {
            set
            {
                statusElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(statusElement); }
        }

        public string Email
        {
            set
            {
                emailElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(emailElement); }
        }
        
        public GetAccountStatusPipeMsgResponse(string xml) : base(xml)
        {
            XmlTextReader oXmlReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            oXmlReader.XmlResolver = null;
            // Reading starts at Body. The header tags share no name with Status or Email.
            oXmlReader.ReadToDescendant(_strBodyTag);

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name == emailTag)
                {
                    Email = oXmlReader.ReadString();
                }

                // This is a separate if, not an else. After Email is read, the reader is on
                // Email's end tag, so this check cannot match the same node.
                if (oXmlReader.Name == statusTag)
                {
                    Status = oXmlReader.ReadString();
                }
            }
        }

        /// <summary>
        /// Both fields stay empty and are written as empty elements.
        /// </summary>
        public GetAccountStatusPipeMsgResponse(int code, string description) : base(code, description)
        {
        }

        /// <summary>
        /// Constructs the XML reprentation of the PipeMsgResponse
        /// </summary>
        /// <returns>XML representation of the PipeMsgResponse</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + statusTag + ">" + statusElement + "</" + statusTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + emailTag + ">" + emailElement + "</" + emailTag + ">");
            builder.Append(System.Environment.NewLine);

            string functionXML = base.ToString();
            // The insert index is the first "Body" plus 5 characters, just after "<Body>". Status
            // is written before Email, each followed by a newline.
            functionXML = functionXML.Insert(functionXML.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, builder.ToString());

            return functionXML;
        }
    }
}
