/*
 * Parses and produces the response to a workspace-availability check, which carries one Label
 * value inside Body. The base class handles the header. The constructor reads Label after jumping
 * to Body, and ToString inserts it back, escaped, after the opening Body tag.
 */
using System;
using System.Text;
using Utilities;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class WorkspaceAvailablePipeMsgResponse : BasePipeMsgResponse
    {
        protected const string labelTag = "Label";

        protected string labelElement = "";

        public string Label
        {
            set
            {
                labelElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(labelElement); }
        }

        public WorkspaceAvailablePipeMsgResponse(string xml)
            : base(xml)
        {
            XmlTextReader oXmlReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            oXmlReader.XmlResolver = null;
            // Reading starts at Body. A Label tag anywhere after that point is read; a later one
            // overwrites an earlier one.
            oXmlReader.ReadToDescendant(_strBodyTag);

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name == labelTag)
                {
                    Label = oXmlReader.ReadString();
                }
            }
        }

        /// <summary>
        /// Label stays empty, so ToString writes an empty Label element.
        /// </summary>
        public WorkspaceAvailablePipeMsgResponse(int code, string description)
            : base(code, description)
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
            builder.Append(@"<" + labelTag + ">" + labelElement + "</" + labelTag + ">");
            builder.Append(System.Environment.NewLine);

            string functionXML = base.ToString();
            // The index is the first "Body" plus its 4 letters plus 1 for '>'. For example, with B
            // at 120, the Label block goes in at 125.
            functionXML = functionXML.Insert(functionXML.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, builder.ToString());

            return functionXML;
        }
    }
}
