/*
 * Finds proxy credential rows whose Uri equals the given string, using Table's search. One shared
 * instance is created on the first getInstance call.
 */
using System;
using System.Collections.Generic;

using Utilities;

namespace BelnoZo.Data
{
    public class ProxyCredentialTable : Table
    {
        private static ProxyCredentialTable _table;
        public static ProxyCredentialTable getInstance()
        {
            if (_table == null)
                _table = new ProxyCredentialTable();
            return _table;
        }

        public List<Dictionary<string, string>> SearchByUri(string sUri)
        {
            string sWhere = "Uri=@0";
            return search(sWhere, sUri);
        }
    }
}
