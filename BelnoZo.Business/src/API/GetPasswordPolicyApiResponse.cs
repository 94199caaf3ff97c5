/*
 * Reads the two-factor setting of the password policy and reduces it to a flag.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class GetPasswordPolicyApiResponse : BaseApiResponse
    {
        protected const String _strTwoFactorAuthTag = "TwoFactorAuth";

        protected String _strTwoFactorAuthElement = String.Empty;

        /// <summary>
        /// True only for the exact text Always, compared case-sensitively; Never, always or an
        /// empty value give false.
        /// </summary>
        public Boolean TwoFactorAuth
        {
            get
            {
                if (_strTwoFactorAuthElement == "Always")
                {
                    return (true);
                }
                return (false);
            }
        }

        public GetPasswordPolicyApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage)
        {
        }

        public GetPasswordPolicyApiResponse(String pXml) : base(pXml)
        {
            if (Success)
            {
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                xmldoc.LoadXml(pXml);
                System.Xml.XmlNode rootNode = xmldoc.SelectSingleNode(GetPasswordPolicyApiResponse._strRootTag);
                // The // prefix searches the whole document for the first TwoFactorAuth element,
                // not just direct children of Response; none at all throws.
                _strTwoFactorAuthElement = Utilities.EscapeXml.unEscapeIllegalXml(rootNode.SelectSingleNode(String.Format("//{0}", GetPasswordPolicyApiResponse._strTwoFactorAuthTag)).InnerText);
            }
        }
    }
}
