/*
 * Parses and produces the response to an account-status check, which carries one Status value
 * inside Body. The base class handles the header. The XML constructor then reads Status from the
 * body, and ToString inserts it, stored escaped, between the base document's empty Body tags.
 */
using System;
using System.Text;
using Utilities;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class CheckAccountStatusPipeMsgResponse : BasePipeMsgResponse
    {
        protected const string statusTag = "Status";

        protected string statusElement = "";

        public string Status
        {
            set
            {
                statusElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(statusElement); }
        }

        public CheckAccountStatusPipeMsgResponse(string xml) : base(xml)
        {
            XmlTextReader oXmlReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            oXmlReader.XmlResolver = null;
            // Reading starts at Body. No header tag is named Status, so only a body element can
            // match.
            oXmlReader.ReadToDescendant(_strBodyTag);

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name == statusTag)
                {
                    Status = oXmlReader.ReadString();
                }
            }
        }

        /// <summary>
        /// Status stays empty, so ToString writes an empty Status element.
        /// </summary>
        public CheckAccountStatusPipeMsgResponse(int code, string description) : base(code, description)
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

            string functionXML = base.ToString();
            // The first "Body" plus 4 characters plus 1 for '>' lands just after "<Body>". The
            // Status element, wrapped in newlines, becomes the body's content.
            functionXML = functionXML.Insert(functionXML.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, builder.ToString());

            return functionXML;
        }
    }
}
