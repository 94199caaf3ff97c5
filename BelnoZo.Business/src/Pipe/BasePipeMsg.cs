/*
 * Represents the header shared by pipe messages and converts it between XML text and properties.
 * The XML constructor loads the document with resolution turned off and reads the header children
 * into the escaping property setters; it reports any failure instead of rethrowing it. The
 * argument constructor takes the credentials and stamps the creation time. Each backing field
 * holds the escaped form, which ToString writes as it is, while each public getter unescapes it.
 * ToString always emits an empty Body element, and derived messages fill it by inserting text just
 * after its start tag.
 */
using System;
using System.Text;
namespace BelnoZo.Business.Pipe
{
    public abstract class BasePipeMsg
    {
        /// <summary>
        /// Element names of the envelope; derived classes use _strBodyTag both to find the body
        /// when reading and to locate where body content is inserted in ToString.
        /// </summary>
        internal const string _strRootTag = "PipeMsg";
        internal const string _strHeaderTag = "Header";
        internal const string _strBodyTag = "Body";

        internal const string _strAccountNameTag = "AccountName";
        internal const string _strPasswordTag = "Password";
        internal const string _strClientVersionTag = "ClientVersion";
        internal const string _strLocationIDTag = "LocationID";
        /// <summary>
        /// The element read and written under this constant is named CreationTstamp.
        /// </summary>
        internal const string _strCreationDstampTag = "CreationTstamp";
        internal const string _strTaskTag = "Task";

        /// <summary>
        /// Backing fields keep values already passed through escapeIllegalXml; they start as empty
        /// strings, so a header element that is never read or set is written as an empty element.
        /// </summary>
        private string _strAccountNameElement = "";
        private string _strPasswordElement = "";

        private string _strLocationIDElement = "";

        private string _strCreationDstampElement = "";

        private string _strTaskElement = "";

        public string AccountName
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strAccountNameElement);
            }
            set
            {
                _strAccountNameElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        private string Password
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strPasswordElement);
            }
            set
            {
                _strPasswordElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        private string LocationID
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strLocationIDElement);
            }
            set
            {
                _strLocationIDElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        /// <summary>
        /// Comes from Settings on every call; the XML constructor never reads ClientVersion back,
        /// so a parsed message reports the local setting.
        /// </summary>
        private string ClientVersion
        {
            get
            {
                return Settings.ClientVersion.ToString();
            }
        }

        public string CreationDstamp
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strCreationDstampElement);
            }
            set
            {
                _strCreationDstampElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }


        public string Task
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(_strTaskElement);
            }
            set
            {
                _strTaskElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public BasePipeMsg(string pXml)
        {
            try
            {
                System.Xml.XmlDocument objXmlDoc = new System.Xml.XmlDocument();
                // Clearing the resolver keeps LoadXml from fetching external DTDs or entities
                // referenced by the incoming text.
                objXmlDoc.XmlResolver = null;
                objXmlDoc.LoadXml(pXml);

                // A missing Header, or a missing AccountName, Password, LocationID or
                // CreationTstamp child, makes SelectSingleNode return null and the InnerText
                // access throw; the catch below then leaves that field and every later one at "".
                // Task is the one optional element.
                System.Xml.XmlNode objHeaderNode = objXmlDoc.SelectSingleNode(@"PipeMsg/Header");

                AccountName = objHeaderNode.SelectSingleNode(_strAccountNameTag).InnerText;
                Password = objHeaderNode.SelectSingleNode(_strPasswordTag).InnerText;
                LocationID = objHeaderNode.SelectSingleNode(_strLocationIDTag).InnerText;
                CreationDstamp = objHeaderNode.SelectSingleNode(_strCreationDstampTag).InnerText;
                System.Xml.XmlNode objTaskNode = objHeaderNode.SelectSingleNode(_strTaskTag);
                if (objTaskNode != null)
                {
                    Task = objTaskNode.InnerText;
                }
            }
            catch (Exception objE)
            {
                // Only the input length goes into the report, 0 for null input; the exception is
                // not rethrown, so construction completes with partial data.
                Utilities.ErrorReporting.ErrorReporter.report(Utilities.ErrorReporting.LogCode.BasePipeMsgXMLParseFailed, String.Format("Creating a new BasePipeMsg failed! Tried using Xml of length:{0}", pXml == null ? 0 : pXml.Length), objE);
            }
        }

        public BasePipeMsg(string pAccountName, string pPassword, string pLocationID)
        {
            AccountName = pAccountName;
            Password = pPassword;
            LocationID = pLocationID;

            // DateTime.Now.ToString uses local time and the current culture's format, so the
            // stamp's text depends on the machine producing it.
            CreationDstamp = DateTime.Now.ToString();
        }

        public override string ToString()
        {
            System.Text.StringBuilder objStrBuilder = new System.Text.StringBuilder();

            objStrBuilder.Append(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format("<{0}>", _strRootTag));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format("<{0}>", _strHeaderTag));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strAccountNameTag, _strAccountNameElement));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strPasswordTag, _strPasswordElement));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strLocationIDTag, _strLocationIDElement));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strClientVersionTag, ClientVersion));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strCreationDstampTag, _strCreationDstampElement));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format(@"<{0}>{1}</{0}>", _strTaskTag, _strTaskElement));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format("</{0}>", _strHeaderTag));
            objStrBuilder.Append(System.Environment.NewLine);
            // Derived ToString overrides insert at IndexOf("Body") + 5, which is the index right
            // after "<Body>" when the first "Body" in the text is this tag; for example, if
            // "<Body></Body>" starts at 10, "Body" is found at 11 and insertion goes at 16,
            // between the two tags.
            objStrBuilder.Append(String.Format("<{0}></{0}>", BasePipeMsg._strBodyTag));
            objStrBuilder.Append(System.Environment.NewLine);
            objStrBuilder.Append(String.Format("</{0}>", _strRootTag));

            return objStrBuilder.ToString();
        }
    }
}
