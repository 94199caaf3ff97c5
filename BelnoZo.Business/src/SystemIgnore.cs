/*
 * Holds two ignore patterns from a string dictionary, one for a file-system watcher and one for
 * Unison, and builds a compiled, case-insensitive regex from the watcher pattern on first request.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Utilities;

namespace BelnoZo.Business
{
    public class SystemIgnore : Utilities.Business
    {
        public SystemIgnore(Dictionary<string, string> dictData)
            : base(dictData)
        {
        }

        public string FSWatcherPattern
        {
            get { return Data["FSWatcherPattern"].ToString(); }
            set { Data["FSWatcherPattern"] = value; }
        }

        public string UnisonPattern
        {
            get { return Data["UnisonPattern"].ToString(); }
            set { Data["UnisonPattern"] = value; }
        }

        private Regex _fswRegexCompiled;

        public Regex FSWatcherRegex
        {
            get
            {
                // Built once and cached; a later change to FSWatcherPattern does not alter the
                // regex already returned.
                if (_fswRegexCompiled == null)
                {
                    _fswRegexCompiled = new Regex(FSWatcherPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                }
                return _fswRegexCompiled;
            }
        }
    }
}
