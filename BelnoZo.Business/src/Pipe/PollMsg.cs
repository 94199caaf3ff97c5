/*
 * Builds the XML text of a poll request: a list of account name and password pairs, the location
 * ID, the version of the assembly holding this class and a creation stamp. Accounts go in through
 * AddAccount, which skips a name already listed, and ClearAccounts empties the list so one
 * instance can be reused. ToString joins tags and stored values into a single line, which
 * Pipe.Poll wraps in its multipart body before posting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe
{
    public class PollMsg
    {
        #region Variables

        /// <summary>
        /// Kept in insertion order, which is the order ToString writes them; AddAccount keeps names
        /// unique.
        /// </summary>
        private List<PollMsgAccount> _lstAccounts = new List<PollMsgAccount>();

        /// <summary>
        /// Tag names are protected fields, so a subclass can rename elements; the internal
        /// properties below only read them.
        /// </summary>
        protected string _strRootTag = "Poll";
        protected string _strAccountsTag = "Accounts";
        protected string _strAccountTag = "Account";
        protected string _strAccountNameTag = "AccountName";
        protected string _strPasswordTag = "Password";
        protected string _strClientVersionTag = "ClientVersion";
        protected string _strLocationIDTag = "LocationID";
        /// <summary>
        /// The element written is named CreationTstamp.
        /// </summary>
        protected string _strCreationDstampTag = "CreationTstamp";


        /// <summary>
        /// These stay empty after the parameterless constructor, so ToString then writes empty
        /// LocationID and CreationTstamp elements unless the setters are used.
        /// </summary>
        protected string _strLocationIDElement = "";
        protected string _strCreationDstampElement = "";
        #endregion

        private struct PollMsgAccount
        {
            public string AccountName;
            public string Password;
        }

        /// <summary>
        /// Construct a new PollMsg instance.
        /// </summary>
        public PollMsg()
        {

        }

        public PollMsg(Guid pLocationID)
        {
            LocationIDElement = pLocationID.ToString();
            // The "G" format uses the current culture's short date and long time pattern, so the
            // stamp text differs between machines.
            CreationDstampElement = DateTime.Now.ToString("G");
        }

        #region Tag properties

        internal string RootTag
        {
            get { return _strRootTag; }
        }

        internal string AccountsTag
        {
            get { return _strAccountsTag; }
        }

        internal string AccountTag
        {
            get { return _strAccountTag; }
        }

        internal string AccountNameTag
        {
            get { return _strAccountNameTag; }
        }

        internal string PasswordTag
        {
            get { return _strPasswordTag; }
        }

        internal string LocationIDTag
        {
            get { return _strLocationIDTag; }
        }

        internal string ClientVersionTag
        {
            get { return _strClientVersionTag; }
        }

        internal string CreationTstampTag
        { 
            get { return _strCreationDstampTag; }
        }

        

        #endregion


        #region Element properties

        /// <summary>
        /// Determines wether PollMsg has accounts
        /// </summary>
        public bool HasAccounts
        {
            get { return _lstAccounts.Count > 0; }
        }

        /// <summary>
        /// location ID
        /// </summary>
        public string LocationIDElement
        {
            get { return _strLocationIDElement; }
            set
            {
                _strLocationIDElement = value;
            }
        }

        public string ClientVersionElement
        {
            // Computed on each read from the executing assembly, the one holding PollMsg; it has
            // no setter and no backing field.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string CreationDstampElement
        {
            get { return _strCreationDstampElement; }
            set { _strCreationDstampElement = value; }
        }
        
        #endregion

        #region Public Methods

        public void ClearAccounts()
        {
            _lstAccounts.Clear();
        }

        public void AddAccount(string pAccountName, string pPassword)
        {
            // Names compare case-sensitively; a repeated name returns early and keeps the first
            // password. An earlier entry with a null name makes this comparison throw.
            foreach (PollMsgAccount msg in _lstAccounts)
            {
                if (msg.AccountName.Equals(pAccountName))
                {
                    return;
                }
            }
            PollMsgAccount accountMsg = new PollMsgAccount();
            accountMsg.AccountName = pAccountName;
            // The password is stored as EscapeXml.escapeIllegalXml returns it, and ToString writes
            // it unchanged.
            accountMsg.Password = EscapeXml.escapeIllegalXml(pPassword);
            _lstAccounts.Add(accountMsg);
        }

        public override string ToString()
        {

            // Create an empty string builder
            StringBuilder builder = new StringBuilder();

            // Create the main xml elements
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");

            builder.Append(string.Format("<{0}>", RootTag));

            builder.Append(string.Format("<{0}>", AccountsTag));

            // With no accounts an empty Accounts element is still written; one account a/p gives
            // <Account><AccountName>a</AccountName><Password>p</Password></Account>.
            foreach (PollMsgAccount msg in _lstAccounts)
            {
                builder.Append(string.Format("<{0}>", AccountTag));
                builder.Append(string.Format("<{0}>{1}</{0}>", AccountNameTag, msg.AccountName));
                builder.Append(string.Format("<{0}>{1}</{0}>", PasswordTag, msg.Password));
                builder.Append(string.Format("</{0}>", AccountTag));
            }

            builder.Append(string.Format("</{0}>", AccountsTag));
            // After the accounts come LocationID, ClientVersion and CreationTstamp, in that order,
            // then the closing root tag; nothing adds line breaks.
            builder.Append(string.Format("<{0}>{1}</{0}>", LocationIDTag, LocationIDElement));
            builder.Append(string.Format("<{0}>{1}</{0}>", ClientVersionTag, ClientVersionElement));
            builder.Append(string.Format("<{0}>{1}</{0}>", CreationTstampTag, CreationDstampElement));
            builder.Append(string.Format("</{0}>", RootTag));
            
            return builder.ToString();
        }
        #endregion
    }
}
