using System;
using System.Text;
using System.Xml;

namespace ClientAPI.Response.Pipe {

    // Defines a PipeMessage
    public class PipeMessage : IPipeMessage {
        /// <summary>
        /// Kept so subclasses can read the source XML; it stays null for messages built from
        /// values.
        /// </summary>
        protected XmlNode pipeMsg;

        internal const String RootTag = "PipeMsg";
        /// <summary>
        /// These *Element strings are not what ToString writes, and no shown code assigns them, so they
        /// stay empty unless set elsewhere.
        /// </summary>
        internal String AccountNameElement = "";
        internal const String HeaderTag = "Header";
        internal const String BodyTag = "Body";
        internal const String AccountNameTag = "AccountName";//Account name should be email
        internal const String PasswordTag = "Password";
        internal const String ClientVersionTag = "ClientVersion";
        internal const string LocationIDTag = "LocationID";
        internal const string CreationDstampTag = "CreationTstamp";
        internal const string TaskTag = "Task";
        internal String PasswordElement = "";
        internal String LocationIDElement = "";
        internal String CreationDstampElement = "";
        internal String TaskElement = "";

        /// <summary>
        /// Gets the name of the client account.
        /// </summary>
        /// <value>
        /// The name of the account.
        /// </value>
        public string AccountName { get; protected set; }

        /// <summary>
        /// Gets the client account password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; protected set; }

        /// <summary>
        /// Gets the location identifier.
        /// </summary>
        /// <value>
        /// The location identifier.
        /// </value>
        public Guid LocationID { get; protected set; } = Guid.Empty;

        /// <summary>
        /// Gets the version of the client.
        /// </summary>
        /// <value>
        /// The client version.
        /// </value>
        public Version ClientVersion { get; protected set; } = new Version(0, 0, 0, 0);

        /// <summary>
        /// Gets the creation time stamp of the pipe message on the client.
        /// </summary>
        /// <value>
        /// The creation time stamp.
        /// </value>
        public DateTime CreationTimeStamp { get; protected set; } = DateTime.MinValue;

        /// <summary>
        /// Gets the task to execute with the given data.
        /// </summary>
        /// <value>
        /// The task.
        /// </value>
        public PipeMessageType Task { get; protected set; }

        /// <summary>
        /// Parses the shared Header; a null node leaves every property at its default so
        /// value-based constructors can fill them in.
        /// </summary>
        public PipeMessage(XmlNode pipeMsg) {

            if (pipeMsg == null)
                return;

            this.pipeMsg = pipeMsg;

            string task = pipeMsg.SelectSingleNode(HeaderTag+"/"+TaskTag).InnerText;
            // An unknown task name throws, which aborts construction of every subclass.
            Task = (PipeMessageType) Enum.Parse(typeof(PipeMessageType), task);

            AccountName = pipeMsg.SelectSingleNode(HeaderTag + "/" + AccountNameTag).InnerText;
            // Header AccountName and Password are required; a missing node throws.
            Password = pipeMsg.SelectSingleNode(HeaderTag + "/" + PasswordTag).InnerText;


            // Parse location id as a Guid
            Guid locationID;
            // Malformed IDs, versions and timestamps keep their defaults instead of throwing, but
            // a missing node still throws.
            if (Guid.TryParse(pipeMsg.SelectSingleNode(HeaderTag + "/" + LocationIDTag).InnerText, out locationID)) {
                LocationID = locationID;
            }

            // Parse version as a Version
            Version clientVersion;
            if (Version.TryParse(pipeMsg.SelectSingleNode(HeaderTag + "/" + ClientVersionTag).InnerText, out clientVersion))
            {
                ClientVersion = clientVersion;
            }

            // Parse time as a DateTime
            DateTime time;
            // Parsed with the current culture and no time zone adjustment.
            if (DateTime.TryParse(pipeMsg.SelectSingleNode(HeaderTag + "/" + CreationDstampTag).InnerText, out time))
            {
                CreationTimeStamp = time;
            }
        }

        /// <summary>
        /// Writes the header from the properties, with no XML escaping.
        /// </summary>
        public override string ToString()
        {
            StringBuilder messageSb = new StringBuilder();
            messageSb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + RootTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + HeaderTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + AccountNameTag + ">" + this.AccountName + "</" + AccountNameTag +">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + PasswordTag + ">" + this.Password + "</" + PasswordTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + LocationIDTag + ">" + this.LocationID + "</" + LocationIDTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + ClientVersionTag + ">" + this.ClientVersion + "</" + ClientVersionTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + CreationDstampTag + ">" + this.CreationTimeStamp.ToString("s") + "</" + CreationDstampTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("<" + TaskTag + ">" + this.Task + "</" + TaskTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("</" + HeaderTag + ">");
            messageSb.Append(Environment.NewLine);

            // Subclasses insert body content right after the first occurrence of "Body" plus one
            // character, i.e. inside this empty element.
            messageSb.Append("<" + BodyTag + "></" + BodyTag + ">");
            messageSb.Append(Environment.NewLine);

            messageSb.Append("</" + RootTag + ">");
            return messageSb.ToString();
        }

    }
}
