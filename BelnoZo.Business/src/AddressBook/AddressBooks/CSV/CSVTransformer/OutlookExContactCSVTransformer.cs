/*
 * Parses a semicolon-separated export whose header, in English or Dutch, must hold an email column
 * and a display-name column. These are found through entries 2 and 3 of the LanguageTranslation
 * rows; without both it returns null. Each later row with a non-empty address field yields the
 * display name and the address, both trimmed.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer
{
    public class OutlookExContactCSVTransformer : ICSVTransformer
    {
        #region ICSVTransformer Members

        public AddressBookEntry[] Parse(string[] s)
        {
            List<AddressBookEntry> al = new List<AddressBookEntry>();
            char[] separator = new char[] { ';' };
            int MailPos = -1;
            int DisplayPos = -1;

            List<string[]> LangArr = LanguageTranslation.GetLanguages();

            // Quotes are removed from header cells only for the comparison below.
            string[] headerParts = s[0].Split(separator);
            for (int i = 0; i < headerParts.Length; i++)
            {
                string part = headerParts[i].Replace("\"", "").Trim();
                foreach (string[] langs in LangArr)
                {
                    if (part == langs[2]) { MailPos = i; }
                    if (part == langs[3]) { DisplayPos = i; }
                }
            }

            if (MailPos == -1 || DisplayPos == -1)
            {
                return null;
            }

            for (int i = 1; i < s.Length; i++)
            {
                // Unlike the other parsers, this one keeps quote marks in data rows, so a quoted
                // value keeps its quotes in the entry.
                string str = s[i];

                List<string> arr = new List<string>();
                string[] t = str.Split(separator);
                foreach (string l in t)
                {
                    arr.Add(l);
                }
                while (arr.Count < headerParts.Length) { arr.Add(""); }

                string displayname = "";
                // The emptiness check runs on the untrimmed field; trimming happens only when the
                // entry is built.
                string email = arr[MailPos];
                if (!String.IsNullOrEmpty(email))
                {
                    if (displayname == "" && DisplayPos != -1) { displayname = arr[DisplayPos].Trim(); }
                    al.Add(new AddressBookEntry(displayname.Trim(), email.Trim()));
                }
            }

            return al.ToArray();
        }

        #endregion
    }
}
