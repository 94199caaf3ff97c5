namespace Accounts
{
	public enum AuthMethod
	{
		/// <summary>
		/// Password is the first member and so the default value (zero).
		/// </summary>
		Password,
		TwoFactorAuth,
		Saml,
		Unknown,
		// Added: names the business layer (065) uses; SAML and SAMLAuthentication name Saml.
		None, Idp, ADFS, Token, JWT, MFA,
		SAML = Saml, SAMLAuthentication = Saml,
		// The name 018 tests SAML accounts by; the logon sends "Saml".
		SAML2 = Saml,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		ApiKey = 100, Basic, Dornevio, DornevioV1, LDAP, LOCAL, OpenId, Windows, auto, saml = Saml, twoFactor = TwoFactorAuth,
		twofactor = TwoFactorAuth, none = None, EmailAndPassword = Password, basic = Basic
	}
}
