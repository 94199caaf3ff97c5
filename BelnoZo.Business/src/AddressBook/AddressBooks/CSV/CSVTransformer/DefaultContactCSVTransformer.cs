/*
 * Fallback parser that ignores headers and column positions. Every line, the first included, has
 * its quotes turned into spaces and is split on tabs, semicolons, colons and commas. Each field
 * with an @ after its first character yields an entry with an empty name. It never returns null.
 */
using System;
using System.Collections.Generic;

namespace BelnoZo.Business.AddressBook.AddressBooks.CSV.CSVTransformer
{
    public class DefaultContactCSVTransformer : ICSVTransformer
    {
        #region ICSVTransformer Members

        public AddressBookEntry[] Parse(string[] s)
        {
            List<AddressBookEntry> al = new List<AddressBookEntry>();
            char[] separator = new char[] { '\t', ';', ':', ',' };
            for (int i = 0; i < s.Length; i++)
            {
                string str = s[i].Replace("\"", " ");

                List<string> arr = new List<string>();
                string[] t = str.Split(separator);
                foreach (string l in t)
                {
                    arr.Add(l);
                }
                for (int j = 0; j < arr.Count; j++)
                {
                    string mail = arr[j];
                    int pos = mail.IndexOf('@');
                    if (pos > 0)
                    {
                        int spos = mail.IndexOf(" ", 0, pos);
                        if (spos == -1) { spos = 0; }
                        int epos = mail.IndexOf(" ", pos);
                        if (epos == -1) { epos = mail.Length; }

                        al.Add(new AddressBookEntry("", mail.Substring(spos, epos - spos).Trim()));
                    }
                }
            }
            return al.ToArray();
        }

        #endregion
    }
}
