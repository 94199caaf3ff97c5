/*
 * Wraps one process-wide CallbackFilter object in a singleton that puts access rules on path
 * masks: read-only plus delete protection for the legacySyncer process, plain access for the
 * current process, and delete protection on tracked paths. Initialize must run before any other
 * member, since every other method uses the filter object it creates. Most public methods queue
 * their work with Task.Run and return at once, so their rule changes run in no guaranteed order;
 * LockPath and UnlockPath run on the caller's thread. The deletion protection list lets unlocking
 * a path restore delete protection on listed ancestors.
 */
using CbFlt;
using IO.Filesystem;
using IO.Path;
using Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace IO.filesystem.windows.Filters
{
    public class CallbackfilterWrapper
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(CallbackfilterWrapper));
        public static CallbackfilterWrapper Instance { get; private set; }
        private string legacySyncer;
        private CallbackFilter _objCallbackFilter;
        /// <summary>
        /// Paths that currently hold delete protection; locking this list also serializes the rule
        /// changes made while it is held.
        /// </summary>
        private readonly List<string> _deletionProtectionList = new List<string>();

        static CallbackfilterWrapper()
        {
            Instance = new CallbackfilterWrapper();
        }

        public bool Initialized { get; set; }

        private CallbackfilterWrapper()
        { }

        public void Initialize(string legacySyncer)
        {
            try
            {
                // Cleared first so that a failure partway through leaves Initialized false; the
                // exception is logged and not rethrown.
                Initialized = false;
                this.legacySyncer = legacySyncer;

                _objCallbackFilter = new CallbackFilter();
                CallbackFilter.SetRegistrationKey("YOUR_CALLBACKFILTER_REGISTRATION_KEY");

                _objCallbackFilter.AttachFilter(500);

                Initialized = true;
            }
            catch (System.Exception e)
            {
                log.Error("Init callback failed.", e);
            }
        }

        public void SetDeleteProtection(IPath path, bool on)
        {
            Task.Run(() =>
            {
                lock (_deletionProtectionList)
                {
                    if (on)
                    {
                        _objCallbackFilter.AddFilterAccessRule(path.Absolute, CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);

                        // The Contains check keeps the list free of duplicates, so a single Remove
                        // clears the path.
                        if (!_deletionProtectionList.Contains(path.Absolute))
                        {
                            _deletionProtectionList.Add(path.Absolute);
                        }
                    }
                    else
                    {
                        // Turning protection off removes both the read-only and delete-protect
                        // flags for the exact path string.
                        _objCallbackFilter.DeleteFilterRule(path.Absolute, CbFltAccessFlags.CBFLT_ACCESS_READ_ONLY | CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);

                        _deletionProtectionList.Remove(path.Absolute);
                    }
                }
            });
        }

        public void SetAccessToPaths(IEnumerable<PathAccessInfo> pPathAccessInfos)
        {
            // Copied before queuing, so later changes to the caller's sequence do not reach the
            // background loop.
            var pathAccessInfos = new List<PathAccessInfo>(pPathAccessInfos);

            Task.Run(() =>
            {
                foreach (var pathAccessInfo in pathAccessInfos.ToList())
                {
                    ApplyAccessToPath(pathAccessInfo.Path, pathAccessInfo.IsReadOnly);
                }
            });
        }

        public void SetAccessToPath(PathAccessInfo pPathAccessInfo)
        {
            Task.Run(() => { ApplyAccessToPath(pPathAccessInfo.Path, pPathAccessInfo.IsReadOnly); });
        }


        private void ApplyAccessToPath(IPath path, bool isReadOnly)
        {
            string absolutePath = path.Absolute.EnsurePathEndsWithDirectorySeparatorIfNotEmpty();
            // Appends * to the path; for example, C:\data\ gives the mask C:\data\*.
            string absPath = $"{absolutePath}*";
            
            if (isReadOnly)
            {
                string legacyPath = $"~{legacySyncer}|{absPath}";
                // ProcessName has no extension, so .exe is appended; for example, app with
                // C:\data\* gives app.exe|C:\data\*.
                string currentPath = $"{Process.GetCurrentProcess().ProcessName}.exe|{absPath}";

                System.Console.WriteLine("Deleting filter rules on path: " + absPath);
                // Rules on the bare mask are cleared before the two process-specific rules are
                // added.
                _objCallbackFilter.DeleteFilterRule(absPath, CbFltAccessFlags.CBFLT_ACCESS_NONE);

                System.Console.WriteLine($"Adding read only and delete protection rule: {legacyPath}");
                _objCallbackFilter.AddFilterAccessRule(legacyPath, CbFltAccessFlags.CBFLT_ACCESS_READ_ONLY | CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);

                System.Console.WriteLine($"Adding read write for our own process rule: {currentPath}");
                // The current process's rule is added with no flags argument.
                _objCallbackFilter.AddFilterAccessRule(currentPath);
            }
            else
            {
                // Removes read-only and delete-protect from the legacySyncer-scoped mask before
                // granting plain access to the mask.
                _objCallbackFilter.DeleteFilterRule($"~{legacySyncer}|{absPath}",
                    CbFltAccessFlags.CBFLT_ACCESS_READ_ONLY | CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);
                System.Console.WriteLine("Adding read write access to path: " + absPath);
                _objCallbackFilter.AddFilterAccessRule(absPath);
                lock (_deletionProtectionList)
                {
                    // Each list entry is made to end in a separator before StartsWith, so C:\data
                    // matches C:\data\sub\ but not C:\database\.
                    var dirsToProtect = _deletionProtectionList.Where(p => absolutePath.StartsWith(p.EnsurePathEndsWithDirectorySeparatorIfNotEmpty()));
                    foreach (var paths in dirsToProtect)
                    {
                        // Each listed ancestor is left with delete protection only, once any
                        // read-only flag on it has been removed.
                        _objCallbackFilter.DeleteFilterRule(paths, CbFltAccessFlags.CBFLT_ACCESS_READ_ONLY | CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);
                        _objCallbackFilter.AddFilterAccessRule(paths, CbFltAccessFlags.CBFLT_ACCESS_DELETE_PROTECT);
                    }
                }
            }
        }

        public void ResetAccessToPath(IPath path)
        {
            Task.Run(() =>
            {
            });
        }

        public void ExitReadOnlyDrive()
        {
            Task.Run(() =>
            {
                try
                {
                    // Each step swallows its own exception, so the filter is still detached when
                    // clearing the rules fails.
                    _objCallbackFilter.DeleteAllFilterRules();
                }
                catch { }

                try
                {
                    _objCallbackFilter.DetachFilterEx(true);
                }
                catch (System.Exception)
                { }
            });
        }

        public void LockPath(IPath path)
        {
            // Runs synchronously, unlike the queued Set methods.
            ApplyAccessToPath(path, true);
        }

        public void UnlockPath(IPath path)
        {
            ApplyAccessToPath(path, false);
        }

    }
}
