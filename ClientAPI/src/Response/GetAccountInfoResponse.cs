/*
 * Builds an AccountInfo from a response's XML. Child elements of the account node fill the name,
 * email, language, branding, secret, flags and expiry times, and optional server certificate
 * fields are then read from the response root. Info is set, with IsValid true, only when an
 * AccountInfo node exists and every required read succeeds.
 */
using System;
using System.Xml;
using ClientAPI.Account;

namespace ClientAPI.Response
{
#pragma warning disable CS1591

    public class GetAccountInfoResponse : TokenResponse
    {
        /// <summary>
        /// Null when built without XML or when the XML has no AccountInfo node.
        /// </summary>
        public AccountInfo Info { get; internal set; }

        /// <summary>
        /// Names of child elements, looked up relative to the response root or the AccountInfo
        /// node.
        /// </summary>
        protected const string nameInfoTag = "Name";
        protected const string accountInfoTag = "AccountInfo";
        protected const string firstNameTag = "FirstName";
        protected const string lastNameTag = "LastName";
        protected const string emailTag = "Email";
        protected const string twoFactorSecretTag = "TwoFactorSecret";
        protected const string languageTag = "Language";
        protected const string brandingIDTag = "BrandingID";
        protected const string passwordExpiryDstampTag = "PasswordExpiryDstamp";
        protected const string confirmationExpiryDateSecondsTag = "ConfirmationExpiryDateSeconds";
        protected const string billingInfoTag = "BillingInfo";
        protected const string isTrialTag = "IsTrial";
        protected const string trialExpiryDstampTag = "TrialExpiryDateSeconds";
        protected const string serverInfoTag = "ServerInfo";
        protected const string sSLTunnelCertTag = "SSLTunnelCert";
        protected const string sSLTunnelCertHashTag = "SSLTunnelCertHash";
        protected const string confirmedTag = "Confirmed";


        public GetAccountInfoResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public GetAccountInfoResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
            var oAccountInfo = new AccountInfo();

            // get the account information 
            var accountInfoNode = pXml.SelectSingleNode(accountInfoTag);

            if (accountInfoNode != null)
            {
                // grab all of the goodies
                oAccountInfo.Username = accountInfoNode.SelectSingleNode(nameInfoTag).InnerText;
                oAccountInfo.FirstName = accountInfoNode.SelectSingleNode(firstNameTag).InnerText;
                oAccountInfo.LastName = accountInfoNode.SelectSingleNode(lastNameTag).InnerText;
                oAccountInfo.Email = accountInfoNode.SelectSingleNode(emailTag).InnerText;
                oAccountInfo.Language = accountInfoNode.SelectSingleNode(languageTag).InnerText;
                oAccountInfo.BrandingID = accountInfoNode.SelectSingleNode(brandingIDTag).InnerText;
                oAccountInfo.TwoFactorSecret = accountInfoNode.SelectSingleNode(twoFactorSecretTag).InnerText;

                var passwordExpiryDstamp = accountInfoNode.SelectSingleNode(passwordExpiryDstampTag);
                // Password expiry is optional, and a missing or blank element leaves the field
                // unset. Values are Unix seconds converted to local time; for example, 86400 is
                // 1970-01-02 00:00 UTC, then shifted to the machine's time zone.
                if (passwordExpiryDstamp != null && !String.IsNullOrWhiteSpace(passwordExpiryDstamp.InnerText))
                {
                    oAccountInfo.PasswordExpiryDstamp = DateTimeOffset
                        .FromUnixTimeSeconds(Int64.Parse(passwordExpiryDstamp.InnerText)).LocalDateTime;
                }

                // Boolean.Parse accepts only true or false, ignoring case and surrounding spaces;
                // any other text throws FormatException.
                oAccountInfo.Confirmed = Boolean.Parse(accountInfoNode.SelectSingleNode(confirmedTag).InnerText);
                // Unlike password expiry, this element must exist, but empty text is allowed and
                // leaves the date unset.
                var oConfirmationExpiryDstampTag =
                    accountInfoNode.SelectSingleNode(confirmationExpiryDateSecondsTag).InnerText;
                if (!String.IsNullOrEmpty(oConfirmationExpiryDstampTag))
                {
                    oAccountInfo.ConfirmationExpiryDstamp = DateTimeOffset
                        .FromUnixTimeSeconds(Int64.Parse(oConfirmationExpiryDstampTag)).LocalDateTime;
                }

                oAccountInfo.IsTrial = Boolean.Parse(accountInfoNode.SelectSingleNode(isTrialTag).InnerText);

                // Same rule as confirmation expiry: the element is required, and empty text means
                // no trial expiry date.
                var oTrialExpiryDstampTag = accountInfoNode.SelectSingleNode(trialExpiryDstampTag).InnerText;
                if (!String.IsNullOrEmpty(oTrialExpiryDstampTag))
                {
                    oAccountInfo.TrialExpiryDstamp = DateTimeOffset
                        .FromUnixTimeSeconds(Int64.Parse(oTrialExpiryDstampTag)).LocalDateTime;
                }

                // get the server information
                try
                {
                    // Server info sits under the response root, not under the AccountInfo node.
                    // Any exception here is swallowed, so the certificate fields stay unset
                    // instead of failing the whole response.
                    var serverInfoNode = pXml.SelectSingleNode(serverInfoTag);

                    if (serverInfoNode != null)
                    {
                        var node = serverInfoNode.SelectSingleNode(sSLTunnelCertTag);
                        if (node != null)
                            oAccountInfo.SSLTunnelCert = node.InnerText;

                        node = serverInfoNode.SelectSingleNode(sSLTunnelCertHashTag);
                        if (node != null)
                            oAccountInfo.SSLTunnelCertHash = node.InnerText;
                    }
                }
                catch (Exception)
                {
                }

                // Reached only when every required read above succeeded.
                oAccountInfo.IsValid = true;
                Info = oAccountInfo;
            }
        }
    }
}
