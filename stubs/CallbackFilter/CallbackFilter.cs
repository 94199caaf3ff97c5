// Stand-in for CbFlt.CallbackFilter of the CallbackFilter library (EldoS/nsoftware, not served by any registry): only
// the driver install/uninstall members InstallSolFS calls and the filter/rule members 078's CallbackfilterWrapper
// calls. It is no driver: there is no filter driver on this system, so an install is refused with the request in the
// message, uninstall answers that nothing is installed, and attaching the filter fails. Access rules are kept per mask
// in memory (added flags are joined, deleted flags removed; a rule without flags is an allow rule) and enforce nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace CbFlt
{
    [Flags]
    public enum CbFltAccessFlags
    {
        CBFLT_ACCESS_NONE = 0,
        CBFLT_ACCESS_READ_ONLY = 1,
        CBFLT_ACCESS_DELETE_PROTECT = 2
    }

    public class CallbackFilter
    {
        private static string registrationKey;
        private readonly Dictionary<string, CbFltAccessFlags> rules = new Dictionary<string, CbFltAccessFlags>(StringComparer.OrdinalIgnoreCase);

        public static void SetRegistrationKey(string key)
        {
            registrationKey = key;
        }

        public void AttachFilter(int timeout)
        {
            throw new NotSupportedException("CallbackFilter stand-in: no filter driver is installed on this system, the filter can't be attached");
        }

        public void DetachFilterEx(bool waitForCompletion)
        {
            throw new InvalidOperationException("CallbackFilter stand-in: the filter is not attached");
        }

        public void AddFilterAccessRule(string mask, CbFltAccessFlags flags = CbFltAccessFlags.CBFLT_ACCESS_NONE)
        {
            lock (rules)
                rules[mask] = rules.TryGetValue(mask, out var old) ? old | flags : flags;
        }

        /// <summary>Removes the flags from the mask's rule; the rule goes when no flags are left or none are given.</summary>
        public void DeleteFilterRule(string mask, CbFltAccessFlags flags)
        {
            lock (rules)
            {
                if (!rules.TryGetValue(mask, out var old)) return;
                if (flags == CbFltAccessFlags.CBFLT_ACCESS_NONE || (old & ~flags) == CbFltAccessFlags.CBFLT_ACCESS_NONE) rules.Remove(mask);
                else rules[mask] = old & ~flags;
            }
        }

        public void DeleteAllFilterRules()
        {
            lock (rules) rules.Clear();
        }

        public static void InstallDriver(string fileName, string productName, ref bool rebootNeeded)
        {
            throw new NotSupportedException("CallbackFilter stand-in: no filter driver can be installed on this system (asked: " + fileName + " as " + productName + ")");
        }

        public static void UninstallDriver(string productName, ref bool rebootNeeded)
        {
            throw new IOException("CallbackFilter stand-in: no filter driver " + productName + " is installed on this system");
        }
    }
}
