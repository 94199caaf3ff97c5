/*
 * Static entry points that hand straight off to AddressBookFactory. Call getSettings first to find
 * the sources, then pass those settings, or a subset, to getEntries.
 */
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook
{
    public class AddressBook
    {
        #region Public Functions
        public static List<AddressBookEntry> getEntries(Dictionary<string, AddressBookSettings> pSettings)
        {
            return AddressBookFactory.GetEntries(pSettings);
        }

        public static Dictionary<string, AddressBookSettings> getSettings()
        {
            return AddressBookFactory.GetSettings();
        }
        #endregion
    }
}
