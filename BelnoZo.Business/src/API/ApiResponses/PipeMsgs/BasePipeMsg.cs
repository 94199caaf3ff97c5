/*
 * Base for XML messages shaped as a PipeMsg document with a Header and a Body. The Header holds
 * account, password, location, client version, creation stamp and task. The XML constructor reads
 * the header of a received message, while the three-value constructor builds an outgoing one
 * stamped with the local time. Header text is kept in escapeIllegalXml form and unescaped on read,
 * so ToString can put it straight into markup. Derived messages call the XML constructor, set
 * Task, parse their own Body and may insert body markup into the empty Body that ToString writes.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ErrorHandling;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public abstract class BasePipeMsg
    {
        /// <summary>
        /// Root element name; the absolute /PipeMsg/Body/... paths in derived classes depend on it.
        /// </summary>
        internal const string _strRootTag = "PipeMsg";
        internal const string _strHeaderTag = "Header";
        internal const string _strBodyTag = "Body";
        internal const string _strAccountNameTag = "AccountName";
        internal const string _strPasswordTag = "Password";
        internal const string _strClientVersionTag = "ClientVersion";
        internal const string _strLocationIDTag = "LocationID";
        internal const string _strCreationDstampTag = "CreationTstamp";
        internal const string _strTaskTag = "Task";

        public string AccountName
        {
            get { return unEscapeIllegalXml(_strAccountNameElement); }
            set { _strAccountNameElement = escapeIllegalXml(value); }
        }
        /// <summary>
        /// Private: set only by the constructors and written out by ToString.
        /// </summary>
        private String Password
        {
            get { return unEscapeIllegalXml(_strPasswordElement); }
            set { _strPasswordElement = escapeIllegalXml(value); }
        }
        private String LocationID
        {
            get { return unEscapeIllegalXml(_strLocationIDElement); }
            set { _strLocationIDElement = escapeIllegalXml(value); }
        }
        /// <summary>
        /// Not parsed from input; each ToString call reads the current Settings.ClientVersion.
        /// </summary>
        private String ClientVersion
        {
            get { return BelnoZo.Business.Settings.ClientVersion.ToString(); }
        }
        public String CreationDstamp
        {
            get { return unEscapeIllegalXml(_strCreationDstampElement); }
            set { _strCreationDstampElement = escapeIllegalXml(value); }
        }
        public String Task
        {
            get { return unEscapeIllegalXml(_strTaskElement); }
            set { _strTaskElement = escapeIllegalXml(value); }
        }

        #region Elements
        /// <summary>
        /// The backing fields hold escaped text and start empty, so any field not read from input
        /// is written as an empty element.
        /// </summary>
        private String _strAccountNameElement = "";
        private String _strPasswordElement = "";
        private String _strLocationIDElement = "";
        private String _strCreationDstampElement = "";
        private String _strTaskElement = "";
        #endregion

        public BasePipeMsg(String pXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(pXml);
                // If the message has no PipeMsg/Header, header is null and the next line throws
                // into the catch.
                XmlNode header = xmlDoc.SelectSingleNode(_strRootTag + "/" + _strHeaderTag);

                AccountName = header.SelectSingleNode(_strAccountNameTag).InnerText;
                Password = header.SelectSingleNode(_strPasswordTag).InnerText;
                LocationID = header.SelectSingleNode(_strLocationIDTag).InnerText;
                CreationDstamp = header.SelectSingleNode(_strCreationDstampTag).InnerText;
                // Task is the only optional header element. A missing one leaves the empty
                // default, which derived constructors then overwrite.
                XmlNode taskNode = header.SelectSingleNode(_strTaskTag);
                if (taskNode != null)
                {
                    Task = taskNode.InnerText;
                }

            }
            catch (Exception e)
            {
                // The Password element's content becomes *** before logging. Singleline lets .*
                // span line breaks, and the lazy match stops at the first closing tag. A null pXml
                // is logged as empty.
                string loggedXml = Regex.Replace(pXml ?? string.Empty, "<Password>.*?</Password>", "<Password>***</Password>", RegexOptions.Singleline);
                // The exception is swallowed, so the object keeps whatever fields were set before
                // the failure, and derived constructors still run.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UI_POLLMESSAGE_FAILED_PARSING_MESSAGE, string.Format("Creating a new BasePipeMsg failed! Tried using Xml:{0}", loggedXml), e);
            }
        }

        public BasePipeMsg(String pAccountName, String pPassword, String pLocationID)
        {
            AccountName = pAccountName;
            Password = pPassword;
            LocationID = pLocationID;
            // DateTime.Now.ToString() uses the current culture's format, so the stamp text depends
            // on machine settings.
            CreationDstamp = System.DateTime.Now.ToString();
        }

        /// <summary>
        /// Header values are written as stored, with no further escaping. The text ends with
        /// &lt;Body&gt;&lt;/Body&gt;, a newline and &lt;/PipeMsg&gt; with no trailing newline, and
        /// derived overrides insert their body markup into that empty Body.
        /// </summary>
        public override string ToString()
        {
            StringBuilder xmlMessage = new StringBuilder();

            xmlMessage.Append(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>", _strRootTag));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>", _strHeaderTag));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strAccountNameTag, _strAccountNameElement));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strPasswordTag, _strPasswordElement));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strLocationIDTag, _strLocationIDElement));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strClientVersionTag, ClientVersion));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strCreationDstampTag, _strCreationDstampElement));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}>{1}</{0}>", _strTaskTag, _strTaskElement));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("</{0}>", _strHeaderTag));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("<{0}></{0}>", _strBodyTag));
            xmlMessage.Append(Environment.NewLine);

            xmlMessage.Append(string.Format("</{0}>", _strRootTag));

            return xmlMessage.ToString();
        }
    }
}
