/*
 * Account reply: after the base parse succeeds, it loads the XML again and copies the user's name,
 * contact, language, branding, two-factor, confirmation, trial and password-expiry values out of
 * the AccountInfo element, plus the tunnel certificate and its hash from ServerInfo. Each value
 * lands in a protected field behind a read-only property filled by the constructor. Fields keep
 * their defaults (empty strings, false, zero, null) when the reply is not a success or an optional
 * element is absent. The Response node itself stays reachable for callers that need other
 * elements.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class GetAccountInfoApiResponse : BaseApiResponse
    {
        protected const String _strAccountInfoTag = "AccountInfo";
        protected const String _strFirstNameTag = "FirstName";
        protected const String _strLastNameTag = "LastName";
        protected const String _strEmailTag = "Email";
        protected const String _strTwoFactorSecretTag = "TwoFactorSecret";
        protected const String _strLanguageTag = "Language";
        protected const String _strBrandingIDTag = "BrandingID";
        protected const String _strPasswordExpiryDstampTag = "PasswordExpiryDstamp";
        protected const String _strConfirmationExpiryDateSecondsTag = "ConfirmationExpiryDateSeconds";
        protected const String _strBillingInfoTag = "BillingInfo";
        protected const String _strIsTrialTag = "IsTrial";
        protected const String _strTrialExpiryDstampTag = "TrialExpiryDateSeconds";
        protected const String _strServerInfoTag = "ServerInfo";
        protected const String _strSSLTunnelCertTag = "SSLTunnelCert";
        protected const String _strSSLTunnelCertHashTag = "SSLTunnelCertHash";
        protected const String _strConfirmedTag = "Confirmed";

        /// <summary>
        /// Stays null when PasswordExpiryDstamp is absent or blank; otherwise holds the parsed
        /// integer, and a non-numeric value throws from the constructor.
        /// </summary>
        public long? PasswordExpiryDstamp { get; private set; }// nullable, if no PasswordExpiry date is required.

        protected String _strFirstNameElement = String.Empty;
        public String FirstName
        {
            get
            {
                return (_strFirstNameElement);
            }
        }

        protected String _strLastNameElement = String.Empty;
        public String LastName
        {
            get
            {
                return (_strLastNameElement);
            }
        }

        protected String _strEmailElement = String.Empty;
        public String Email
        {
            get
            {
                return (_strEmailElement);
            }
        }

        protected String _strLanguageElement = String.Empty;
        public String Language
        {
            get
            {
                return (_strLanguageElement);
            }
        }

        protected String _strBrandingIDElement = String.Empty;
        public String BrandingID
        {
            get
            {
                return (_strBrandingIDElement);
            }
        }

        protected String _strTwoFactorSecretElement = String.Empty;
        public String TwoFactorSecret
        {
            get
            {
                return (_strTwoFactorSecretElement);
            }
        }

        /// <summary>
        /// Zero unless ConfirmationExpiryDateSeconds has non-empty text.
        /// </summary>
        protected Int64 _lngConfirmationExpiryDateSecondsElement;
        public Int64 ConfirmationExpiryDateSeconds
        {
            get
            {
                return (_lngConfirmationExpiryDateSecondsElement);
            }
        }

        protected Boolean _blnIsTrialElement = false;
        public Boolean IsTrial
        {
            get
            {
                return (_blnIsTrialElement);
            }
        }

        /// <summary>
        /// Read from the TrialExpiryDateSeconds element; zero when that element is empty.
        /// </summary>
        protected Int64 _lngTrialExpiryDstampElement;
        public Int64 TrialExpiryDstamp
        {
            get
            {
                return (_lngTrialExpiryDstampElement);
            }
        }

        protected String _strUsernameElement = String.Empty;
        public String Username
        {
            get
            {
                return (_strUsernameElement);
            }
        }

        protected String _strSSLTunnelCertElement = String.Empty;
        public String SSLTunnelCert
        {
            get
            {
                return (_strSSLTunnelCertElement);
            }
        }

        protected String _strSSLTunnelCertHashElement = String.Empty;
        public String SSLTunnelCertHash
        {
            get
            {
                return (_strSSLTunnelCertHashElement);
            }
        }

        protected Boolean _strConfirmedElement = false;
        public Boolean Confirmed
        {
            get
            {
                return _strConfirmedElement;
            }
        }

        /// <summary>
        /// Root Response node, kept so callers can read elements this class does not map; null when
        /// the reply is not a success.
        /// </summary>
        private XmlNode _responseXml;
        public XmlNode ResponseXml
        {
            get
            {
                return _responseXml;
            }
        }

        public GetAccountInfoApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// The base constructor runs first, so Success already reflects the parsed Status; on
        /// failure none of the account fields are touched. Only AccountInfo and ServerInfo are
        /// optional here: once AccountInfo exists, the Name, FirstName, LastName, Email, Language,
        /// BrandingID, TwoFactorSecret, Confirmed, ConfirmationExpiryDateSeconds, IsTrial and
        /// TrialExpiryDateSeconds children must all be present, or SelectSingleNode returns null
        /// and the InnerText access throws out of the constructor.
        /// </summary>
        public GetAccountInfoApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                XmlNode rootNode = xmldoc.SelectSingleNode(GetAccountInfoApiResponse._strRootTag);
                _responseXml = rootNode;
                // A reply without AccountInfo is still accepted; the account fields then keep
                // their defaults.
                XmlNode accountInfoNode = rootNode.SelectSingleNode(GetAccountInfoApiResponse._strAccountInfoTag);

                if (accountInfoNode != null)
                {
                    // The user name comes from the Name child, which has no tag constant.
                    _strUsernameElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode("Name").InnerText);
                    _strFirstNameElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strFirstNameTag).InnerText);
                    _strLastNameElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strLastNameTag).InnerText);
                    _strEmailElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strEmailTag).InnerText);
                    _strLanguageElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strLanguageTag).InnerText);
                    _strBrandingIDElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strBrandingIDTag).InnerText);
                    _strTwoFactorSecretElement = Utilities.EscapeXml.unEscapeIllegalXml(accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strTwoFactorSecretTag).InnerText);

                    XmlNode passwordExpiryDstampNode = accountInfoNode.SelectSingleNode(_strPasswordExpiryDstampTag);
                    // Unlike the other children this one may be missing or blank, in which case
                    // the nullable property stays null.
                    if (passwordExpiryDstampNode != null && !String.IsNullOrWhiteSpace(passwordExpiryDstampNode.InnerText))
                    {
                        PasswordExpiryDstamp = long.Parse(passwordExpiryDstampNode.InnerText);
                    }

                    // Boolean.Parse accepts True or False in any case with surrounding whitespace;
                    // any other text, such as 1, throws a FormatException.
                    _strConfirmedElement = Boolean.Parse(Utilities.EscapeXml.unEscapeIllegalXml(
                        accountInfoNode.SelectSingleNode(GetAccountInfoApiResponse._strConfirmedTag).InnerText));

                    String confirmationExpiryDateSeconds = accountInfoNode.SelectSingleNode(_strConfirmationExpiryDateSecondsTag).InnerText;
                    // Only an empty string is skipped; any other text goes to Int64.Parse, which
                    // throws on non-numeric input.
                    if (!String.IsNullOrEmpty(confirmationExpiryDateSeconds))
                    {
                        _lngConfirmationExpiryDateSecondsElement = Int64.Parse(confirmationExpiryDateSeconds);
                    }

                    // IsTrial is parsed without unescaping, unlike the string fields.
                    _blnIsTrialElement = Boolean.Parse(accountInfoNode.SelectSingleNode(_strIsTrialTag).InnerText);

                    String trialExpiryDateSeconds = accountInfoNode.SelectSingleNode(_strTrialExpiryDstampTag).InnerText;
                    if (!String.IsNullOrEmpty(trialExpiryDateSeconds))
                    {
                        _lngTrialExpiryDstampElement = Int64.Parse(trialExpiryDateSeconds);
                    }
                }

                // ServerInfo and both certificate children are optional, and the catch discards
                // any exception here, so a problem in this block leaves the certificate values not
                // yet read empty without failing the response.
                try
                {
                    XmlNode serverInfoNode = rootNode.SelectSingleNode(_strServerInfoTag);
                    if (serverInfoNode != null)
                    {
                        XmlNode sslTunnelCertNode = serverInfoNode.SelectSingleNode(_strSSLTunnelCertTag);
                        if (sslTunnelCertNode != null)
                        {
                            _strSSLTunnelCertElement = Utilities.EscapeXml.unEscapeIllegalXml(sslTunnelCertNode.InnerText);
                        }

                        // The node variable is reused for the hash lookup; each value is set only
                        // when its own element exists.
                        sslTunnelCertNode = serverInfoNode.SelectSingleNode(_strSSLTunnelCertHashTag);
                        if (sslTunnelCertNode != null)
                        {
                            _strSSLTunnelCertHashElement = Utilities.EscapeXml.unEscapeIllegalXml(sslTunnelCertNode.InnerText);
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
