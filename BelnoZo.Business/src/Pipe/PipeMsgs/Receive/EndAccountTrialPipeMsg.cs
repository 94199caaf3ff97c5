/*
 * Parses the header, sets Task to "EndAccountTrial", and loads the XML a second time to read the
 * required /PipeMsg/Body/LocationId, which is separate from the header's LocationID. A missing
 * LocationId throws out of the constructor, unlike header errors, which the base catches; ToString
 * is not overridden, so the body value is not written back.
 */
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class EndAccountTrialPipeMsg : BasePipeMsg
    {
        protected string locationIdElement = "";
        protected const string locationIdTag = "LocationId";

        public string LocationId
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(locationIdElement);
            }
            set
            {
                locationIdElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public EndAccountTrialPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "EndAccountTrial";

            XmlDocument objXmlDoc = new XmlDocument();
            objXmlDoc.XmlResolver = null;
            objXmlDoc.LoadXml(xml);

            LocationId = objXmlDoc.SelectSingleNode(@"/PipeMsg/Body/LocationId").InnerText;
        }
    }
}
