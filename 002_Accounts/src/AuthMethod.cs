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
		Unknown
	}
}
