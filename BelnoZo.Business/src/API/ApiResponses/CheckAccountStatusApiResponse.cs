/*
 * Turns the server's account-status XML reply into read-only properties: the account status, the
 * email, the authentication method and whether remembering the password is allowed. The base class
 * decides Success from the XML first. Only on success does the constructor parse the document
 * again, find the root element and read each child tag, unescaping its text through EscapeXml.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API.ApiResponses
{
    public class CheckAccountStatusApiResponse : BaseApiResponse
    {
        private string _accountStatus = string.Empty;
        public string AccountStatus
        {
            get { return _accountStatus; }
        }
        private const string _accountStatusTag = "AccountStatus";

        private string _email = string.Empty;
        public string Email { 
            get { return _email; } 
        }
        private const string _emailTag = "Email";

        /// <summary>
        /// Stays None when the reply failed or the status/message constructor was used.
        /// </summary>
        private global::Accounts.AuthMethod _authMethod = global::Accounts.AuthMethod.None;
        public global::Accounts.AuthMethod AuthMethod
        {
            get { return _authMethod; }
        }
        private const string _authMethodTag = "AuthMethod";

        /// <summary>
        /// Starts true, but a successful reply always overwrites it, with false if the tag can't be
        /// read. It stays true only for failed replies and client-level errors.
        /// </summary>
        private bool _allowPassword = true;
        public bool AllowPassword
        {
            get { return _allowPassword; }
        }

        private const string _allowPasswordTag = "AllowRememberPassword";

        // Two different constructors. Use the XML-based constructor normally.
        // Use the status and message based one for client-level errors.

        public CheckAccountStatusApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage) {   
        }

        public CheckAccountStatusApiResponse(String pXml) : base(pXml)
        {
            if (this.Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pXml);
                XmlNode root = doc.SelectSingleNode(_strRootTag);

                _accountStatus = EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_accountStatusTag).InnerText);
                _email = EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_emailTag).InnerText);
                // Enum.Parse is called with ignoreCase set to true, so "saml2" and "SAML2" give
                // the same member. An unknown name or a missing tag throws out of the constructor,
                // because nothing catches it here.
                _authMethod = (global::Accounts.AuthMethod)Enum.Parse(typeof(global::Accounts.AuthMethod), EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_authMethodTag).InnerText), true);
                try
                {
                    // A missing AllowRememberPassword tag (a null node) or text that bool.Parse
                    // rejects both land in the catch, which gives false.
                    _allowPassword = bool.Parse(EscapeXml.unEscapeIllegalXml(root.SelectSingleNode(_allowPasswordTag).InnerText));
                }
                catch (Exception)
                {
                    _allowPassword = false;
                }
            }
        }
    }
}
