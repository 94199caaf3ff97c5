namespace BelnoZo.Business.AddressBook.AddressBooks.CSV {
	/// <summary>
	/// Which csv transformer should one use?
	/// </summary>
	public enum CSVTransformers {
		/// <summary>
		/// Each value names one CSV export layout and so picks the transformer to apply.
		/// </summary>
		LiveContact,
		OutlookExContact,
		OutlookContact,
		YahooContact,
		DefaultContact
	}
}
