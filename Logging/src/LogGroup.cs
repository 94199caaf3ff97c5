/*
 * Keeps a thread-safe map from names to ILog instances, and lets callers query it, pull out
 * subsets and send one log call to many logs at once. Logs enter the map only through Add. Every
 * query, subset and write then reads that same private dictionary, so the only ordering need is to
 * add a log before expecting it to be found or written to. Name lookups use exact, case-sensitive
 * string equality, while the regex variants test each stored name with an unanchored pattern
 * match. Each level method either forwards its arguments to all logs or only to those whose names
 * appear in a given list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Logging
{
    /// <summary>
    /// Class for managing logs in a group, along with group operations
    /// </summary>
    public class LogGroup : ILogLevelOutput
    {
        #region Members

        // group that holds each log object with a name
        private readonly ConcurrentDictionary<string, ILog> group = new ConcurrentDictionary<string, ILog>();

        #endregion Members

        #region Operations

        /// <summary>
        /// Add a log to the group under the given name
        /// </summary>
        /// <param name="logName">name of log to associate to</param>
        /// <param name="log">log to add</param>
        public void Add(string logName, ILog log)
        {
            // TryAdd keeps the first log stored under a name, and the returned bool is discarded.
            // Adding a second log as "db" when "db" already exists leaves the original in place
            // and drops the new one without notice. A null name makes the dictionary throw
            // ArgumentNullException.
            group.TryAdd(logName, log);
        }

        /// <summary>
        /// Determine if the group contains any log from a list of names
        /// </summary>
        /// <param name="logNames">names to match with</param>
        /// <returns>whether a log was found by name from a list</returns>
        public bool Contains(params string[] logNames)
        {
            // The array is turned into a list so both overloads share one matching loop; calling
            // with no names gives an empty list and so a false result.
            return Contains(logNames.ToList());
        }

        /// <summary>
        /// Determine if the group contains any log from a list of names
        /// </summary>
        /// <param name="logNames">names to match with</param>
        /// <returns>whether a log was found by name from a list</returns>
        public bool Contains(List<string> logNames)
        {
            // Walks the stored names rather than the requested ones, so the cost is group size
            // times list length; an empty group returns false without reading the list at all.
            foreach (string name in group.Keys)
            {
                // String == is ordinal and case-sensitive, so "Db" does not match a stored "db";
                // one match among the requested names is enough to answer true.
                if (logNames.Any(ln => ln == name))
                    return true;
            }
            // Reached when no stored name equals any requested name, which includes an empty list.
            return false;
        }

        /// <summary>
        /// Determine if the group contains all of the logs from a list of names
        /// </summary>
        /// <param name="logNames">names to match with</param>
        /// <returns>whether logs was found by name from a list</returns>
        public bool ContainsAll(params string[] logNames)
        {
            // Forwards to the list overload; calling with no names gives an empty list, which that
            // overload treats as satisfied.
            return ContainsAll(logNames.ToList());
        }

        /// <summary>
        /// Determine if the group contains all of the logs from a list of names
        /// </summary>
        /// <param name="logNames">names to match with</param>
        /// <returns>whether logs was found by name from a list</returns>
        public bool ContainsAll(List<string> logNames)
        {
            // A null list is treated as empty, and an empty list has nothing that could be
            // missing, so both return true. With logs "a" and "b" stored, ContainsAll("a") is true
            // and ContainsAll("a", "c") is false.
            foreach (string name in logNames ?? new List<string>())
            {
                // The first requested name without an entry ends the check; a name listed twice is
                // simply checked twice.
                if (!group.ContainsKey(name))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determine if the group contains any log from a regex that matches against its names
        /// </summary>
        /// <param name="regex">regex to match names with</param>
        /// <returns>whether a log was found by name from the given regex</returns>
        public bool ContainsFromRegex(string regex)
        {
            // The pattern is compiled on each call, so an invalid or null pattern throws before
            // the group is read. IsMatch is unanchored, so "web" matches both a stored "webServer"
            // and "myweb"; add ^ and $ to require a whole-name match.
            var reg = new Regex(regex);

            foreach (string logName in group.Keys)
            {
                if (reg.IsMatch(logName))
                {
                    // Stops at the first matching name, so later names are not tested.
                    return true;
                }
            }

            // Also the result for an empty group, whatever the pattern.
            return false;
        }

        /// <summary>
        /// Determine the number of logs found by the given regex
        /// </summary>
        /// <param name="regex">regex to match names with</param>
        /// <returns>number of logs whose names match the given regex</returns>
        public int ContainsFromRegexCount(string regex)
        {
            int result = 0;
            var reg = new Regex(regex);

            // Unlike ContainsFromRegex this tests every stored name instead of stopping early;
            // with "api1", "api2" and "db" stored, the pattern "^api" counts 2.
            foreach (string logName in group.Keys)
            {
                if (reg.IsMatch(logName))
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieve the associated log from a name
        /// </summary>
        /// <param name="logName">name to match with</param>
        /// <returns>associated log</returns>
        public ILog GetLog(string logName)
        {
            // Exact, case-sensitive lookup; a null name makes TryGetValue throw rather than give
            // null.
            if (group.TryGetValue(logName, out ILog log))
            {
                return log;
            }

            // A name with no entry gives null instead of an exception, so callers must check the
            // result before using it.
            return null;
        }

        /// <summary>
        /// Retrieve an associated log from a regex that matches against its name
        /// </summary>
        /// <param name="regex">regex to match name with</param>
        /// <returns>associated log</returns>
        public ILog GetLogFromRegex(string regex)
        {
            // Uses the same unanchored matching as ContainsFromRegex, and an invalid pattern
            // throws here before the loop.
            var reg = new Regex(regex);

            // A ConcurrentDictionary has no defined enumeration order, so when several names
            // match, which log is returned is not fixed.
            foreach (KeyValuePair<string, ILog> kv in group)
            {
                if (reg.IsMatch(kv.Key))
                {
                    return kv.Value;
                }
            }

            // Null when no name matches or the group is empty.
            return null;
        }

        /// <summary>
        /// Generate a sub group from the current group of logs based upon param names
        /// </summary>
        /// <param name="logNames">names to get association with logs</param>
        /// <returns>sub group of logs from the current group</returns>
        public LogGroup GetSubGroup(params string[] logNames)
        {
            // Forwards to the list overload, so both overloads build the sub group in the same
            // way.
            return GetSubGroup(logNames.ToList());
        }

        /// <summary>
        /// Generate a sub group from the current group of logs based upon the list of names
        /// </summary>
        /// <param name="logNames">names to get association with logs</param>
        /// <returns>sub group of logs from the current group</returns>
        public LogGroup GetSubGroup(List<string> logNames)
        {
            // The new group has its own dictionary, so later adds to it do not change this group,
            // though both hold the same ILog values under the same names.
            var subGroup = new LogGroup();

            // Iterates the requested names, so names absent from this group are skipped without
            // error. A name listed twice is stored once, because Add keeps the first entry.
            foreach (string name in logNames)
            {
                if (group.TryGetValue(name, out ILog log))
                {
                    subGroup.Add(name, log);
                }
            }

            return subGroup;
        }

        /// <summary>
        /// Generate a group of logs from provided list of regex which is evaluated against the current
        /// group of contained logs and their names
        /// </summary>
        /// <param name="regex">regex to match against log names</param>
        /// <returns>sub group of logs from the current group</returns>
        public LogGroup GetSubGroupFromRegex(params string[] regex)
        {
            var subGroup = new LogGroup();
            // Select is deferred, so the Regex objects are built again each time Any enumerates
            // it, once per stored entry. A bad pattern therefore throws only when the group has at
            // least one entry. With no patterns at all, the sub group is always empty.
            var regexes = regex.Select(r => new Regex(r));
            // Enumerating the dictionary directly does not throw if other threads add entries
            // meanwhile, but such entries may or may not be seen.
            foreach (KeyValuePair<string, ILog> kv in group)
            {
                // A name is kept if any one pattern matches it, so the patterns act as an OR;
                // "^web" and "db$" together select "webA" and "maindb".
                if (regexes.Any(reg => reg.IsMatch(kv.Key)))
                {
                    // Names are copied as they are, so the list-based level methods can address
                    // the sub group's logs by the same names used here.
                    subGroup.Add(kv.Key, kv.Value);
                }
            }

            return subGroup;
        }

        #endregion Operations

        #region ILogOutput

        /// <summary>
        /// Writes the message to each log in the group. Values is a snapshot taken when the loop
        /// starts, so a log added during the loop is not written to. An exception from one log ends
        /// the loop, and the logs after it get nothing.
        /// </summary>
        public void Debug(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Debug(message);    
            }
        }

        public void Debug(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Debug(message, exception);
            }
        }

        /// <summary>
        /// The object and string overloads differ only in which ILog overload they call; the group
        /// passes the value on unchanged.
        /// </summary>
        public void Debug(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Debug(message);
            }
        }

        public void Debug(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Debug(message, exception);
            }
        }

        /// <summary>
        /// The exception-only form reaches every log in the same way as the message forms, with no
        /// message added by the group.
        /// </summary>
        public void Debug(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Debug(exception);
            }
        }

        /// <summary>
        /// Sends only to logs whose names appear in logNames, and logNames must not be null once
        /// the group has entries. The loop runs over the group, not the list, so unknown names are
        /// ignored and a name listed twice still writes once. With "a" and "b" stored, the list
        /// ("b", "b", "z") writes to b once.
        /// </summary>
        public void Debug(List<string> logNames, string message)
        {
            // List.Contains is a linear, case-sensitive search, so each stored entry costs one
            // scan of logNames.
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Debug(message);
            }
        }

        public void Debug(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Debug(message, exception);
            }
        }

        public void Debug(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Debug(message);
            }
        }

        public void Debug(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Debug(message, exception);
            }
        }

        public void Debug(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Debug(exception);
            }
        }

        /// <summary>
        /// Same fan-out over the Values snapshot as the Debug overloads, calling the Error level on
        /// each log in turn.
        /// </summary>
        public void Error(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Error(message);
            }
        }

        public void Error(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Error(message, exception);
            }
        }

        public void Error(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Error(message);
            }
        }

        public void Error(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Error(message, exception);
            }
        }

        public void Error(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Error(exception);
            }
        }

        /// <summary>
        /// Name filtering follows the Debug rule: the group chooses which logs receive the call,
        /// and each chosen log gets the same arguments.
        /// </summary>
        public void Error(List<string> logNames, string message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Error(message);
            }
        }

        public void Error(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Error(message, exception);
            }
        }

        public void Error(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Error(message);
            }
        }

        public void Error(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Error(message, exception);
            }
        }

        public void Error(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Error(exception);
            }
        }

        /// <summary>
        /// Fatal calls go to every log in the snapshot in turn; a log is skipped only if an earlier
        /// one throws and ends the loop.
        /// </summary>
        public void Fatal(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Fatal(message);
            }
        }

        public void Fatal(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Fatal(message, exception);
            }
        }

        public void Fatal(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Fatal(message);
            }
        }

        public void Fatal(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Fatal(message, exception);
            }
        }

        public void Fatal(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Fatal(exception);
            }
        }

        /// <summary>
        /// Filtered by exact name as in the other list-based overloads; an empty list writes to no
        /// log.
        /// </summary>
        public void Fatal(List<string> logNames, string message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Fatal(message);
            }
        }

        public void Fatal(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Fatal(message, exception);
            }
        }

        public void Fatal(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Fatal(message);
            }
        }

        public void Fatal(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Fatal(message, exception);
            }
        }

        public void Fatal(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Fatal(exception);
            }
        }

        /// <summary>
        /// Info fans out across the whole group exactly like the other levels; a group with no logs
        /// makes this a no-op.
        /// </summary>
        public void Info(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Info(message);
            }
        }

        public void Info(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Info(message, exception);
            }
        }

        public void Info(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Info(message);
            }
        }

        public void Info(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Info(message, exception);
            }
        }

        public void Info(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Info(exception);
            }
        }

        /// <summary>
        /// Only logs whose names are in the list receive the Info call, once each, whatever the
        /// order of names in the list.
        /// </summary>
        public void Info(List<string> logNames, string message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Info(message);
            }
        }

        public void Info(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Info(message, exception);
            }
        }

        public void Info(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Info(message);
            }
        }

        public void Info(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Info(message, exception);
            }
        }

        public void Info(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Info(exception);
            }
        }

        /// <summary>
        /// Warn calls reach each log present when the Values snapshot is taken.
        /// </summary>
        public void Warn(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Warn(message);
            }
        }

        public void Warn(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Warn(message, exception);
            }
        }

        public void Warn(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Warn(message);
            }
        }

        public void Warn(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Warn(message, exception);
            }
        }

        public void Warn(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Warn(exception);
            }
        }

        /// <summary>
        /// Names in logNames that have no entry here are ignored without error, as in every
        /// list-based overload.
        /// </summary>
        public void Warn(List<string> logNames, string message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Warn(message);
            }
        }

        public void Warn(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Warn(message, exception);
            }
        }

        public void Warn(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Warn(message);
            }
        }

        public void Warn(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Warn(message, exception);
            }
        }

        public void Warn(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Warn(exception);
            }
        }

        /// <summary>
        /// Trace uses the same all-logs fan-out; a log added by another thread after the loop
        /// starts does not receive this call.
        /// </summary>
        public void Trace(string message)
        {
            foreach (ILog log in group.Values)
            {
                log.Trace(message);
            }
        }

        public void Trace(string message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Trace(message, exception);
            }
        }

        public void Trace(object message)
        {
            foreach (ILog log in group.Values)
            {
                log.Trace(message);
            }
        }

        public void Trace(object message, Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Trace(message, exception);
            }
        }

        public void Trace(Exception exception)
        {
            foreach (ILog log in group.Values)
            {
                log.Trace(exception);
            }
        }

        /// <summary>
        /// Filtered Trace writes go only to stored logs whose names appear in logNames, each log
        /// written once.
        /// </summary>
        public void Trace(List<string> logNames, string message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Trace(message);
            }
        }

        public void Trace(List<string> logNames, string message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Trace(message, exception);
            }
        }

        public void Trace(List<string> logNames, object message)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Trace(message);
            }
        }

        public void Trace(List<string> logNames, object message, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Trace(message, exception);
            }
        }

        /// <summary>
        /// Passes the exception alone to each named log; as in the other overloads, one log
        /// throwing stops delivery to the rest.
        /// </summary>
        public void Trace(List<string> logNames, Exception exception)
        {
            foreach (ILog log in group.Where(kv => logNames.Contains(kv.Key)).Select(kv => kv.Value))
            {
                log.Trace(exception);
            }
        }
        #endregion ILogOutput
    }
}
