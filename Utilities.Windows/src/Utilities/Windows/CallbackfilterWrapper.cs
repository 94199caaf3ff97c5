/*
 * Keeps one CallbackFilter driver object and sets read and delete access rules on file-system
 * paths through it. Each public method asks a TypeSafeAsyncThreadSwitcher bound to the main
 * switcher whether a switch is required. If one is, the method queues itself with the same
 * arguments through runAsync and returns, so the caller gets no result or exception from the work.
 * Paths are normalised to single separators before rules are built, and most rules use the path
 * plus "*" as a mask. A list of delete-protected paths lets setAccessToPath restore a delete rule
 * when it opens a folder for writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using Threading;
using Logging;
using ErrorHandling;
using System.ServiceProcess;
using System.Security.Principal;
using CbFlt;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    /// <summary>
    /// Built once by the static constructor and reached through Instance; the private constructor
    /// prevents other copies.
    /// </summary>
    public class CallbackfilterWrapper
    {
        /// <summary>
        /// Created in Init; Initialized becomes true only after AttachFilter returns without an
        /// exception.
        /// </summary>
        private CbFlt.CallbackFilter _objCallbackFilter;
        private static readonly ILog log = LogManager.GetClassLogger(typeof (CallbackfilterWrapper));
        public static CallbackfilterWrapper Instance { get; private set; }
        public bool Initialized { get; set; }
        /// <summary>
        /// Normalised paths passed to setDeleteProtection with on set, without duplicates;
        /// setAccessToPath matches them by prefix.
        /// </summary>
        private List<string> _deletionProtectionList = new List<string>();
        static CallbackfilterWrapper()
        {
            Instance = new CallbackfilterWrapper();
        }
        /// <summary>
        /// When the switch is required, Init is only queued, so Instance can be read before the
        /// filter exists and while Initialized is still false.
        /// </summary>
        private CallbackfilterWrapper()
        {
           TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(Init);
                return;
            }
            Init();
        }

        private void Init()
        {
            try
            {
                // Reset before any step so that a failure at any point leaves the flag false.
                Initialized = false;
                _objCallbackFilter = new CallbackFilter();
                CallbackFilter.SetRegistrationKey(
                    "YOUR_CBFLT_REGISTRATION_KEY");
                _objCallbackFilter.AttachFilter(500);
                Initialized = true;
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the instance stays in place with Initialized
                // false.
                log.Error("Init callback failed.", ex);
            }
            
        }

        /// <summary>
        /// Turning protection on adds a delete-blocking rule for the exact path and records it.
        /// Turning it off deletes the rule with the delete and read flags and drops the record.
        /// </summary>
        public void setDeleteProtection(string path, bool on)
        {
            TypeSafeAsyncThreadSwitcher<string, bool> ts = new TypeSafeAsyncThreadSwitcher<string, bool>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(setDeleteProtection, path, on);
                return;
            }

            // Example: "C:/a///b" becomes "C:\a\\\b", the doubled-separator replace leaves
            // "C:\a\\b", and CleanPath then gives "C:\a\b".
            path = CleanPath(path.Replace('/', Path.DirectorySeparatorChar)
                .Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar),
                    string.Format("{0}", Path.DirectorySeparatorChar)));
            var pathWithWildCard = string.Format("{0}", path);

            if (on)
            {
                _objCallbackFilter.AddFilterAccessRule(pathWithWildCard, CbFltAccessFlags.AccessFlagDelete);
                // The check keeps the list free of duplicates when protection is turned on twice
                // for the same path.
                if (!_deletionProtectionList.Contains(path))
                {
                    _deletionProtectionList.Add(path);
                }
            }
            else
            {
                _objCallbackFilter.DeleteFilterRule(path, CbFltAccessFlags.AccessFlagDelete | CbFltAccessFlags.AccessFlagRead, CbFltCallbackFlags.CbFltNone);
                // Remove does nothing if the path was never recorded.
                _deletionProtectionList.Remove(path);
            }
        }

        /// <summary>
        /// Replaces the rules on the mask that covers path and everything below it. Read-only mode
        /// blocks read and delete through a rule prefixed with "~" and the syncer name, then adds a
        /// no-restriction rule prefixed with this process's executable name. Read-write mode
        /// deletes both masks and adds a no-restriction rule.
        /// </summary>
        public void setAccessToPath(string path, string syncer, bool isReadOnly)
        {
            TypeSafeAsyncThreadSwitcher<string, string, bool> ts = new TypeSafeAsyncThreadSwitcher<string, string, bool>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(setAccessToPath, path, syncer, isReadOnly);
                return;
            }

            path = CleanPath(path.Replace('/', Path.DirectorySeparatorChar)
                .Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar),
                    string.Format("{0}", Path.DirectorySeparatorChar)));


            // The trailing "*" widens the rule to every path that starts with this one, e.g.
            // "C:\sync\" gives "C:\sync\*".
            var pathWithWildCard = string.Format("{0}*", path);
            if (isReadOnly)
            {
                // With syncer "sync.exe" and path "C:\sync\" this gives "~sync.exe|C:\sync\*".
                string excludeSyncerAndDeleteProtection = string.Format("~{0}|{1}", syncer, pathWithWildCard);
                var exludeProcessWildCard =
                    string.Format("{0}.exe|{1}", Process.GetCurrentProcess().ProcessName, pathWithWildCard);
                Console.WriteLine("Deleting filter rules on path: " + pathWithWildCard);
                // The existing rule on the plain mask is deleted first, so read-only mode adds its
                // two rules to a cleared mask.
                _objCallbackFilter.DeleteFilterRule(pathWithWildCard, CbFltAccessFlags.AccessFlagNone,
                    CbFltCallbackFlags.CbFltNone);
                Console.WriteLine("Adding read only and delete protection rule: " + excludeSyncerAndDeleteProtection);
                _objCallbackFilter.AddFilterAccessRule(excludeSyncerAndDeleteProtection,
                    CbFltAccessFlags.AccessFlagRead | CbFltAccessFlags.AccessFlagDelete);
                Console.WriteLine("Adding read write for our own process rule: " + exludeProcessWildCard);
                _objCallbackFilter.AddFilterAccessRule(exludeProcessWildCard, CbFltAccessFlags.AccessFlagNone);
            }
            else
            {
                // Both masks that read-only mode may have added are deleted with the read and
                // delete flags before the open rule is added.
                _objCallbackFilter.DeleteFilterRule(pathWithWildCard,
                    CbFltAccessFlags.AccessFlagRead | CbFltAccessFlags.AccessFlagDelete, CbFltCallbackFlags.CbFltNone);
                _objCallbackFilter.DeleteFilterRule(string.Format("~{0}|{1}", syncer, pathWithWildCard),
                    CbFltAccessFlags.AccessFlagRead | CbFltAccessFlags.AccessFlagDelete, CbFltCallbackFlags.CbFltNone);
                Console.WriteLine("Adding read write access to path: " + pathWithWildCard);
                _objCallbackFilter.AddFilterAccessRule(pathWithWildCard, CbFltAccessFlags.AccessFlagNone);
                // StartsWith here is case-sensitive, so a protected "C:\Sync" does not match
                // "C:\sync\x". A match re-adds the exact-path delete rule so protection from
                // setDeleteProtection holds under the opened mask.
                if (_deletionProtectionList.Any(p => path.StartsWith(p)))
                {
                    _objCallbackFilter.AddFilterAccessRule(path, CbFltAccessFlags.AccessFlagDelete);
                }
            }
        }

        public void resetAccessToPath(string path)
        {
            TypeSafeAsyncThreadSwitcher<string> ts = new TypeSafeAsyncThreadSwitcher<string>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(resetAccessToPath, path);
                return;
            }

            path = CleanPath(path.Replace('/', Path.DirectorySeparatorChar)
                .Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar),
                    string.Format("{0}", Path.DirectorySeparatorChar)) + "*");
        }

        /// <summary>
        /// Deletes every rule and then detaches the driver. Each step has its own empty catch, so a
        /// failure while deleting rules does not stop the detach, and no error is reported.
        /// </summary>
        public void exitReadOnlyDrive()
        {
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(exitReadOnlyDrive);
                return;
            }
            try
            {
                _objCallbackFilter.DeleteAllFilterRules();
            }
            catch
            {
            }
            try
            {
                _objCallbackFilter.DetachFilterEx(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loops because one Replace pass halves each run of backslashes: four become two and need
        /// a second pass. An empty string passes through unchanged.
        /// </summary>
        private string CleanPath(string path)
        {
            do
            {
                path = path.Replace("\\\\", "\\");
            } while (path.Contains("\\\\"));
            return path;
        }

        /// <summary>
        /// Clears the rule on the path mask, then blocks read and delete on it with no process
        /// prefix, unlike read-only mode in setAccessToPath, which exempts the syncer and this
        /// process.
        /// </summary>
        public void LockPath(string pFullpath)
        {
            TypeSafeAsyncThreadSwitcher<string> ts = new TypeSafeAsyncThreadSwitcher<string>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(LockPath, pFullpath);
                return;
            }
            pFullpath = CleanPath(pFullpath.Replace('/', Path.DirectorySeparatorChar)
                .Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar),
                    string.Format("{0}", Path.DirectorySeparatorChar)));

            var pathWithWildCard = string.Format("{0}*", pFullpath);
            Console.WriteLine("Deleting filter rules on path: " + pathWithWildCard);
            _objCallbackFilter.DeleteFilterRule(pathWithWildCard, CbFltAccessFlags.AccessFlagNone,
                CbFltCallbackFlags.CbFltNone);
            Console.WriteLine("Adding read only and delete protection rule: " + pathWithWildCard);
            _objCallbackFilter.AddFilterAccessRule(pathWithWildCard,
                CbFltAccessFlags.AccessFlagRead | CbFltAccessFlags.AccessFlagDelete);
        }
        /// <summary>
        /// Deletes the mask rule twice, once with no flags and once with read and delete. No allow
        /// rule is added, and exact-path rules such as those from setDeleteProtection are left in
        /// place.
        /// </summary>
        public void UnlockPath(string pFullpath)
        {
            TypeSafeAsyncThreadSwitcher<string> ts = new TypeSafeAsyncThreadSwitcher<string>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
            {
                ts.runAsync(UnlockPath, pFullpath);
                return;
            }
            pFullpath = CleanPath(pFullpath.Replace('/', Path.DirectorySeparatorChar)
                .Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar),
                    string.Format("{0}", Path.DirectorySeparatorChar)));

            var pathWithWildCard = string.Format("{0}*", pFullpath);
            Console.WriteLine("Deleting filter rules on path: " + pathWithWildCard);
            _objCallbackFilter.DeleteFilterRule(pathWithWildCard, CbFltAccessFlags.AccessFlagNone,
                CbFltCallbackFlags.CbFltNone);
            _objCallbackFilter.DeleteFilterRule(pathWithWildCard, CbFltAccessFlags.AccessFlagDelete | CbFltAccessFlags.AccessFlagRead, CbFltCallbackFlags.CbFltNone);
        }
    }
}
