/*
 * Supplies header titles for the Outlook parsers as a new list on each call. It holds one English
 * and one Dutch row, each ordered first name, last name, email address, display name.
 */
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV
{
    public static class LanguageTranslation
    {
        public static List<string[]> GetLanguages()
        {
            List<string[]> LangArr = new List<string[]>();
            LangArr.Add(new string[] { "First Name", "Last Name", "E-mail Address", "Name" });
            LangArr.Add(new string[] { "Voornaam", "Achternaam", "E-mailadres", "Naam" });
            return LangArr;
        }
    }
}
