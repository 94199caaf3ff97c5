/*
 * Parses and produces the response to an account-confirmed check, which carries Confirmed and
 * SecondsUntilExpiry as text inside Body. The XML constructor lets the base class parse the
 * header, then scans from Body for the two fields. ToString takes the base document and inserts
 * both elements between its empty Body tags.
 */
using System;
using System.Text;
using Utilities;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class CheckAccountConfirmedPipeMsgResponse : BasePipeMsgResponse
    {
        protected const string
            confirmedTag = "Confirmed",
            secondsUntilExpiryTag = "SecondsUntilExpiry";

        protected string confirmedElement = "";
        protected string secondsUntilExpiryElement = "";

        public string Confirmed
        {
            set
            {
                confirmedElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(confirmedElement); }
        }

        public string SecondsUntilExpiry
        {
            set
            {
                secondsUntilExpiryElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(secondsUntilExpiryElement); }
        }

        public CheckAccountConfirmedPipeMsgResponse(string xml) : base(xml)
        {
            XmlTextReader oXmlReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            oXmlReader.XmlResolver = null;
            // Scanning starts at Body. The header tags Code, Description, CreationTstamp and Task
            // share no name with these fields.
            oXmlReader.ReadToDescendant(_strBodyTag);

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name == secondsUntilExpiryTag)
                {
                    SecondsUntilExpiry = oXmlReader.ReadString();
                }

                // This is a separate if rather than an else. After ReadString the reader sits on
                // the SecondsUntilExpiry end tag, whose name differs, so no element is read twice.
                if (oXmlReader.Name == confirmedTag)
                {
                    Confirmed = oXmlReader.ReadString();
                }
            }
        }

        /// <summary>
        /// Both body fields stay empty, so ToString writes empty Confirmed and SecondsUntilExpiry
        /// elements.
        /// </summary>
        public CheckAccountConfirmedPipeMsgResponse(int code, string description) : base(code, description)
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
            builder.Append(@"<" + confirmedTag + ">" + confirmedElement + "</" + confirmedTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + secondsUntilExpiryTag + ">" + secondsUntilExpiryElement + "</" + secondsUntilExpiryTag + ">");
            builder.Append(System.Environment.NewLine);

            string functionXML = base.ToString();
            // The base output holds "<Body></Body>", and the index lands right after "<Body>". The
            // result reads: Body open, newline, Confirmed, newline, SecondsUntilExpiry, newline,
            // Body close. This requires that the text "Body" appear nowhere earlier, such as in
            // Description.
            functionXML = functionXML.Insert(functionXML.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, builder.ToString());

            return functionXML;
        }
    }
}
