/*
 * Extension methods that split an enum value into the declared members whose bits make it up.
 * GetFlags considers every declared member and GetIndividualFlags only single-bit ones; both hand
 * their candidate list to a private helper that matches from the largest value down and returns
 * nothing if any bit stays unmatched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities.MacOS
{
    public static class FlagExt
    {
        /// <summary>
        /// Gets all bit flags of the value that are set to true.
        /// </summary>
        /// <returns>The flags.</returns>
        /// <param name="value">Value.</param>
        public static IEnumerable<System.Enum> GetFlags(this System.Enum value)
        {
            return GetFlags(value, Enum.GetValues(value.GetType()).Cast<Enum>().ToArray());
        }

        public static IEnumerable<System.Enum> GetIndividualFlags(this System.Enum value)
        {
            return GetFlags(value, GetFlagValues(value.GetType()).ToArray());
        }

        /// <summary>
        /// Greedily subtracts each candidate whose bits are all still present, largest first, so
        /// composite members win. With None=0, A=1, B=2, AB=3 and value 3 the result is [AB]; with
        /// only single-bit candidates it is [A, B] after reversing. Leftover bits give an empty
        /// result; value 0 gives the zero member only if it is the first candidate.
        /// </summary>
        static IEnumerable<System.Enum> GetFlags(System.Enum value, System.Enum[] values)
        {
            ulong bits = Convert.ToUInt64(value);
            List<System.Enum> results = new List<System.Enum>();
            for (int i = values.Length - 1; i >= 0; i--)
            {
                ulong mask = Convert.ToUInt64(values[i]);
                if (i == 0 && mask == 0L)
                    break;
                if ((bits & mask) == mask)
                {
                    results.Add(values[i]);
                    bits -= mask;
                }
            }
            if (bits != 0L)
                return Enumerable.Empty<System.Enum>();
            if (Convert.ToUInt64(value) != 0L)
                return results.Reverse<System.Enum>();
            if (bits == Convert.ToUInt64(value) && values.Length > 0 && Convert.ToUInt64(values[0]) == 0L)
                return values.Take(1);
            return Enumerable.Empty<System.Enum>();
        }

        /// <summary>
        /// Yields only members that are powers of two, e.g. 1, 2 and 4 but not 0 or 3; flag only
        /// climbs, which works because Enum.GetValues returns values in ascending order.
        /// </summary>
        static IEnumerable<System.Enum> GetFlagValues(System.Type enumType)
        {
            ulong flag = 0x1;
            foreach (var value in Enum.GetValues(enumType).Cast<Enum>())
            {
                ulong bits = Convert.ToUInt64(value);
                if (bits == 0L)
                    continue; // skip the zero value
                while (flag < bits) flag <<= 1;
                if (flag == bits)
                    yield return value;
            }
        }
    }
}
