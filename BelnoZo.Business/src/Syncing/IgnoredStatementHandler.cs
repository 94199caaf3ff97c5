/*
 * Matches lines that start with any prefix in _linesToIgnore and does nothing when it executes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoZo.Business.Syncing
{
    namespace UnisonHandlers
    {
        public class IgnoredStatementHandler : Handler
        {
            /// <summary>
            /// The prefixes are compared with StartsWith, including their trailing spaces. The list
            /// is static, so all instances share it.
            /// </summary>
            static List<String> _linesToIgnore = new List<string> {
                ">Comparing< ",
                "SAgent3 - "
            };

            protected override void execute(IHandlerCallback pHandlerCallback, string pInfo = "")
            {
                //do nothing
            }

            protected override bool match(string pInfo)
            {
                return _linesToIgnore.Any((lti) => pInfo.StartsWith(lti));
            }
        }
    }
}
