namespace Accounts
{
	public enum SamlType
	{
		/// <summary>
		/// Form is the first member and so the default value.
		/// </summary>
		Form,
		Basic,
		// Added: names the business layer (065) uses.
		None, NotSpecified, IdpLink, Azure, Simple,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		FormWindowsCredentials = 100, STANDARD, Saml, activeDirectory, browser, direct, ie
	}
}
