/*
 * Parses a comma-separated export whose header holds the English titles Email, First, Middle, Last
 * and Nickname. If any of the five is missing it returns null, so the CSV Database tries its next
 * parser. Each later line, with its quotes turned into spaces, becomes one entry.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer
{
    public class YahooContactCSVTransformer : ICSVTransformer
    {
        #region ICSVTransformer Members

        public AddressBookEntry[] Parse(string[] s)
        {
            List<AddressBookEntry> al = new List<AddressBookEntry>();
            char[] separator = new char[] { ',' };
            int MailPos = -1;
            int FirstnamePos = -1;
            int MiddlenamePos = -1;
            int LastnamePos = -1;
            int DisplayPos = -1;

            // Header cells are compared after their quotes are removed and they are trimmed. An
            // empty array makes s[0] throw.
            string[] headerParts = s[0].Split(separator);
            for (int i = 0; i < headerParts.Length; i++)
            {
                string part = headerParts[i].Replace("\"", "").Trim();
                if (part == "Email") { MailPos = i; }
                if (part == "First") { FirstnamePos = i; }
                if (part == "Middle") { MiddlenamePos = i; }
                if (part == "Last") { LastnamePos = i; }
                if (part == "Nickname") { DisplayPos = i; }
            }

            if (MailPos == -1 || FirstnamePos == -1 || MiddlenamePos == -1 || LastnamePos == -1 || DisplayPos == -1)
            {
                return null;
            }
            for (int i = 1; i < s.Length; i++)
            {
                string str = s[i].Replace("\"", " ");

                List<string> arr = new List<string>();
                string[] t = str.Split(separator);
                foreach (string l in t)
                {
                    arr.Add(l);
                }
                // Short lines are padded so that every stored position can be indexed.
                while (arr.Count < headerParts.Length) { arr.Add(""); }

                string displayname = "";
                // There is no empty-address check here: every data line, including a blank one,
                // adds an entry, and that entry's address may be empty.
                string email = arr[MailPos];
                // Example: First "Ann", Middle "" and Last "Lee" build "Ann" + " " + "" + " " +
                // "Lee", which stays "Ann  Lee" after Trim.
                if (FirstnamePos != -1) { displayname += arr[FirstnamePos].Trim(); }
                if (MiddlenamePos != -1) { displayname += " " + arr[MiddlenamePos].Trim(); }
                if (LastnamePos != -1) { displayname += " " + arr[LastnamePos].Trim(); }
                if (displayname == "" && DisplayPos != -1) { displayname = arr[DisplayPos].Trim(); }
                al.Add(new AddressBookEntry(displayname.Trim(), email.Trim()));
            }

            return al.ToArray();
        }

        #endregion
    }
}
