/*
 * Parses an export whose header titles may be English or Dutch. Each header cell is looked up in
 * every row of LanguageTranslation, and the first-name, last-name and email columns are all
 * required; otherwise it returns null so the next parser is tried. Each data row yields a "first
 * last" name and the trimmed address, and rows without an address are skipped.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer
{
    public class OutlookContactCSVTransformer : ICSVTransformer
    {
        #region ICSVTransformer Members

        public AddressBookEntry[] Parse(string[] s)
        {
            List<AddressBookEntry> al = new List<AddressBookEntry>();
            char[] separator = new char[] { ',' };
            int MailPos = -1;
            int FirstnamePos = -1;
            int LastnamePos = -1;

            List<string[]> LangArr = LanguageTranslation.GetLanguages();

            // The header is split on the quote-comma-quote sequence, so a comma inside a quoted
            // title stays in its cell.
            string[] headerParts = s[0].Split(new string[] { "\",\"" }, StringSplitOptions.None);
            for (int i = 0; i < headerParts.Length; i++)
            {
                string part = headerParts[i].Replace("\"", "").Trim();
                // Every language row is checked for every cell, so a later matching column
                // overwrites an earlier match.
                foreach (string[] langs in LangArr)
                {
                    if (part == langs[2]) { MailPos = i; }
                    if (part == langs[0]) { FirstnamePos = i; }
                    if (part == langs[1]) { LastnamePos = i; }
                }
            }

            if (MailPos == -1 || FirstnamePos == -1 || LastnamePos == -1)
            {
                return null;
            }


            for (int i = 1; i < s.Length; i++)
            {
                string str = s[i].Replace("\"", " ");

                List<string> arr = new List<string>();
                // Data rows are split on every comma after their quotes become spaces. A quoted
                // value that holds a comma therefore shifts the later fields out of line with the
                // header.
                string[] t = str.Split(separator);
                foreach (string l in t)
                {
                    arr.Add(l);
                }
                while (arr.Count < headerParts.Length) { arr.Add(""); }

                string displayname = "";
                string email = arr[MailPos].Trim();
                if (!String.IsNullOrEmpty(email))
                {
                    if (FirstnamePos != -1) { displayname += arr[FirstnamePos].Trim(); }
                    if (LastnamePos != -1) { displayname += " " + arr[LastnamePos].Trim(); }
                    al.Add(new AddressBookEntry(displayname.Trim(), email.Trim()));
                }
            }

            return al.ToArray();
        }

        #endregion
    }
}
