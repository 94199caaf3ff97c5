/*
 * Looks up contact rows for one account through Table's search, each row coming back as a
 * column-name-to-value dictionary. One instance is created on the first getInstance call and
 * reused after that.
 */
using System;

using System.Collections.Generic;




using Utilities;



namespace BelnoZo.Data

{
    public class ContactTable : Table

    {

        private static ContactTable _table;

        public static ContactTable getInstance()

        {

            if (_table == null)

                _table = new ContactTable();

            return _table;

        }



        public List<Dictionary<string, string>> getByAccountID(Guid accID)

        {

            string sWhere = "AccountID=@0";

            return search(sWhere, accID.ToString());

        }



        public Dictionary<string, string> getByEmailAndAccountID(string sEmail, Guid accID)

        {

            // Underscore is a one-character wildcard in LIKE, so escaping it stops "a_b" from also
            // matching "axb". A null or empty email skips this step.
            if (!string.IsNullOrEmpty(sEmail))

            {

                // we have to manaully escape '_' characters in email addresses, because this is a like query:

                sEmail = sEmail.Replace("_", "\\_");

            }

            string sWhere = "AccountID=@0 AND Email LIKE @1 ESCAPE '\\' COLLATE NOCASE";

            List<Dictionary<string, string>> results = search(sWhere, accID.ToString(), sEmail);

            // Only the first matching row is returned; no match gives null.
            if (results.Count > 0)

                return results[0];

            return null;

        }

    }

}
