namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer {
	/// <summary>
	/// Exposes the Parse() method which needs to be implemented by
	/// all the CSV Transformer classes.
	/// </summary>
	public interface ICSVTransformer {
		/// <summary>
		/// Each implementation turns the given lines of one CSV export into address book entries.
		/// </summary>
		AddressBookEntry[] Parse(string[] s);
	}
}
