using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook {
	/// <summary>
	/// Exposes the GetData method which needs to be implemeted by all classes
	/// that access a database.
	/// </summary>
	public interface IDatabase {
		string Name {
			get;
			set;
		}
		int Order {
			get;
			set;
		}
	    AddressBookSettings Settings { get; set; }
		/// <summary>
		/// Settings arrive both as this parameter and through the Settings property, and the two
		/// need not be the same object.
		/// </summary>
		List<AddressBookEntry> GetData(AddressBookSettings pSettings);
	}
}
