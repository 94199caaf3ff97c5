/*
 * Parses an export whose header uses fixed English titles such as "E-mail Address" and "First
 * Name". Header positions are found first, then every later line is split on commas and semicolons
 * and read at those positions. A null result tells the CSV Database to try its next parser.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer
{
    public class LiveContactCSVTransformer : ICSVTransformer
    {
        #region ICSVTransformer Members

        public AddressBookEntry[] Parse(string[] s)
        {
            List<AddressBookEntry> al = new List<AddressBookEntry>();
            char[] separator = new char[] { ';', ',' };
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
                if (part == "E-mail Address") { MailPos = i; }
                if (part == "First Name") { FirstnamePos = i; }
                if (part == "Middle Name") { MiddlenamePos = i; }
                if (part == "Last Name") { LastnamePos = i; }
                if (part == "E-mail Display Name") { DisplayPos = i; }
            }

            // Without an email column the file is not taken as this format.
            if (MailPos == -1)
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
                while (arr.Count < headerParts.Length) { arr.Add(""); }

                string displayname = "";
                // Data lines shorter than the header are padded with empty fields; a quoted
                // comma inside a value shifts later columns.
                string email = arr[MailPos].Trim();
                // Rows without an address are skipped, so blank trailing lines add nothing.
                if (!String.IsNullOrEmpty(email))
                {
                    // Example: First "Ann", Middle "" and Last "Lee" give "Ann" + " " + " Lee",
                    // and the final Trim leaves "Ann  Lee". The display-name column is used only
                    // when the result is still empty, which happens when the first-name column is
                    // the only name column and it is blank, or when there is no name column.
                    if (FirstnamePos != -1) { displayname += arr[FirstnamePos].Trim(); }
                    if (MiddlenamePos != -1) { displayname += " " + arr[MiddlenamePos].Trim(); }
                    if (LastnamePos != -1) { displayname += " " + arr[LastnamePos].Trim(); }
                    if (displayname == "" && DisplayPos != -1) { displayname = arr[DisplayPos].Trim(); }
                    al.Add(new AddressBookEntry(displayname.Trim(), email.Trim()));
                }
            }

            return al.ToArray();
        }

        #endregion
    }
}
