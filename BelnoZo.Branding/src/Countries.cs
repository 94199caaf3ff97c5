/*
 * Turns the stored text of semicolon-separated, comma-split pairs into Country objects sorted by
 * CountryName, parsing it again on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Branding
{
    public class Countries
    {
        readonly string value;

        public Countries(string value)
        {
            this.value = value;
        }

        public List<Country> CountryData
        {
            get
            {
                var list = new List<Country>();
                var pairs = value.Split(';');
                foreach (var pair in pairs)
                {
                    var countryName = pair.Split(',');
                    // Entries without exactly one comma are dropped, so "a;b,c;d,e,f" yields one
                    // item and an empty string yields an empty list.
                    if (countryName.Length == 2)
                    {
                        list.Add(new Country(countryName[0], countryName[1]));
                    }
                }
                return list.OrderBy(c => c.CountryName).ToList();
            }
        }
    }
}
