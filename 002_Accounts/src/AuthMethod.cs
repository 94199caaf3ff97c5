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
		// The name 018 and 065 test SAML accounts by; the logon sends "Saml".
		SAML2 = Saml
	}
}
