using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using Logging;

namespace Ignores {
	public class IgnoreFilter : IIgnoreFilter {

		#region Regex stuff

		private const string Format = "Failed to match the regular expression {0} for path {1}.";

		protected Regex userIgnoreRegex;
		protected Regex systemIgnoreRegex;

		/// <summary>
		/// Returns the ignore regex as string. If no regex is defined it returns an empty string.
		/// </summary>
		public string IgnoreRegexString {
			get {
				if(userIgnoreRegex != null) {
					return userIgnoreRegex.ToString();
				} else {
					return "";
				}
			}
		}

		/// <summary>
		/// Returns the system ignore regex as string. If no regex is defined it returns an empty string.
		/// </summary>
		public string SystemIgnoreRegexString {
			get {
				if(systemIgnoreRegex != null) {
					return systemIgnoreRegex.ToString();
				} else {
					return "";
				}
			}
		}

		/// <summary>
		/// All system ignores given in the constructor or by SetIgnores
		/// </summary>
		public List<string> SystemIgnoresList { get; private set; }

		/// <summary>
		/// All user ignores used at the moment to build the ignore regex
		/// </summary>
		public List<string> UserIgnoresList { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Sets system and user ignores to the IgnoreFilter
		/// </summary>
		/// <param name="systemIgnores">List of system ignores</param>
		/// <param name="userIgnores">List of user ignores</param>
		public IgnoreFilter(List<string> systemIgnores, List<string> userIgnores) {
			SetIgnores(systemIgnores, userIgnores);
		}

		#endregion

		/// <summary>
		/// Sets the ignores and the regexes
		/// </summary>
		/// <param name="systemIgnores">List of system ignores</param>
		/// <param name="userIgnores">List of user ignores</param>
		public void SetIgnores(List<string> systemIgnores, List<string> userIgnores) {
			this.SystemIgnoresList = systemIgnores;
			this.UserIgnoresList = userIgnores;
			// Built before the user regex; a bad system pattern throws here and leaves the user
			// regex as it was.
			this.systemIgnoreRegex = CreateRegex(systemIgnores);
			List<string> userAndSystemIgnores = new List<string>();
			userAndSystemIgnores.AddRange(systemIgnores);
			userAndSystemIgnores.AddRange(userIgnores);
			// The user regex is built from system and user patterns together, so User mode also
			// skips system matches.
			this.userIgnoreRegex = CreateRegex(userAndSystemIgnores);
		}

		/// <summary>
		/// Creates a regex object out of the patterns.
		/// </summary>
		/// <param name="patterns">List of patterns</param>
		/// <returns>Regex object; its pattern is empty if the patterns param is empty</returns>
		public Regex CreateRegex(List<string> patterns) {
			string regex = string.Join("|", patterns);
			// Only one trailing separator is removed, e.g. ["a", ""] joins to "a|" and becomes
			// "a". An empty pattern elsewhere still leaves an empty alternative that matches every
			// string.
			if(regex.EndsWith("|")) {
				regex = regex.Remove(regex.Length - 1, 1);
			}
			// An empty list gives an empty pattern, which the Filter methods treat as "ignore
			// nothing". An invalid pattern throws ArgumentException here.
			return new Regex(regex, RegexOptions.Compiled | RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Returns if the string str match with the ignores
		/// </summary>
		/// <param name="str">String to be filtered</param>
		/// <returns>True if str should be filtered out, else false.</returns>
		public bool Filter(string str, FilterMode mode = FilterMode.User) {
			// A regex with an empty pattern would match everything, so it counts as no filter at
			// all. This also covers a regex that has not been set.
			if(string.IsNullOrEmpty(GetRegex(mode)?.ToString())) {
				return false;
			} else if(!string.IsNullOrEmpty(str) && IsMatch(str, GetRegex(mode))) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns if the string str match with the ignores
		/// </summary>
		/// <param name="obj">Object to be filtered</param>
		/// <param name="func">Func to get a string value out of the object. Example: file => file.Path</param>
		public bool Filter<T>(T obj, Func<T, string> func, FilterMode mode = FilterMode.User) {
			string str = func(obj);
			return Filter(str, mode);
		}

		/// <summary>
		/// Iterates through all elements of the stringList and yields all elements
		/// that don't match the ignore regex pattern.
		/// </summary>
		/// <param name="stringList">String list which should be filtered</param>
		public IEnumerable<string> Filter(IEnumerable<string> stringList, FilterMode mode = FilterMode.User) {
			// The check runs when enumeration starts, not when the method is called, and it uses
			// the regex current at that moment.
			if(string.IsNullOrEmpty(GetRegex(mode)?.ToString())) {
				foreach(string str in stringList) {
					yield return str;
				}
				yield break;
			}

			foreach(string str in stringList) {
				// The regex is looked up again for each item, so a SetIgnores call made during
				// enumeration takes effect on the remaining items.
				if(string.IsNullOrEmpty(str) || !IsMatch(str, GetRegex(mode))) {
					yield return str;
				}
			}
		}

		/// <summary>
		/// Iterates through all elements of the objList and yields all elements
		/// where func returns a string that doesn't match the ignore regex pattern.
		/// </summary>
		///		<param name="objList">List of objects which should be filtered</param>
		/// <param name="func">Func to get a string value out of the object. Example: file => file.Path</param>
		/// <returns>Filtered object list</returns>
		public IEnumerable<T> Filter<T>(IEnumerable<T> objList, Func<T, string> func, FilterMode mode = FilterMode.User) {
			if(string.IsNullOrEmpty(GetRegex(mode)?.ToString())) {
				foreach(T obj in objList) {
					yield return obj;
				}
				yield break;
			}

			foreach(T obj in objList) {
				// The func is only called once the regex is known to be non-empty; with no filter
				// the objects are yielded without calling it.
				string str = func(obj);
				if(string.IsNullOrEmpty(str) || !IsMatch(str, GetRegex(mode))) {
					yield return obj;
				}
			}
		}

		/// <summary>
		/// Filters all strings in the stringList and returns all strings that do NOT match the ignore regexes
		/// </summary>
		/// <param name="stringList">List of strings</param>
		/// <param name="ignoredObjects">filtered out objects</param>
		public List<string> Filter(IEnumerable<string> stringList, out List<string> ignoredObjects, FilterMode mode = FilterMode.User) {
			List<string> filteredObjects = new List<string>();
			ignoredObjects = new List<string>();

			// Without a filter every string is returned and ignoredObjects stays empty but not
			// null.
			if(string.IsNullOrEmpty(GetRegex(mode)?.ToString())) {
				return stringList.ToList();
			}

			foreach(string str in stringList) {
				// Each string goes into exactly one of the two lists, in input order.
				if(!string.IsNullOrEmpty(str) && IsMatch(str, GetRegex(mode))) {
					ignoredObjects.Add(str);
				} else {
					filteredObjects.Add(str);
				}
			}
			return filteredObjects;
		}

		/// <summary>
		/// Filters all objects in the obList and returns all objects where func returns a string that does NOT match the ignore regexes
		/// </summary>
		/// <param name="objList">List of objects</param>
		/// <param name="func">Func to get a string value out of the object. Example: file => file.Path</param>
		/// <param name="ignoredObjects">Ignored objects</param>
		public List<T> Filter<T>(IEnumerable<T> objList, Func<T, string> func, out List<T> ignoredObjects, FilterMode mode = FilterMode.User) {
			List<T> filteredObjects = new List<T>();
			ignoredObjects = new List<T>();

			// Without a filter the func is never called, and ignoredObjects is empty.
			if(string.IsNullOrEmpty(GetRegex(mode)?.ToString())) {
				return objList.ToList();
			}

			foreach(T obj in objList) {
				string str = func(obj);
				if(!string.IsNullOrEmpty(str) && IsMatch(str, GetRegex(mode))) {
					ignoredObjects.Add(obj);
				} else {
					filteredObjects.Add(obj);
				}
			}
			return filteredObjects;
		}

		/// <summary>
		/// Tests if the regex match the path. If an error occurs it is logged and rethrown
		/// </summary>
		/// <param name="pPath">Path</param>
		/// <param name="pRegex">Regex to test with</param>
		/// <returns>True if matched, false if not</returns>
		private bool IsMatch(string pPath, Regex pRegex) {
			try {
				return pRegex.IsMatch(pPath);
			} catch(Exception exception) {
				// The path is logged before rethrowing, so a regex timeout or failure on one path
				// ends the whole filtering call.
				Log.Error(string.Format(IgnoreFilter.Format, pRegex, pPath));
				Log.Error(exception.Message);
				Log.Error(exception.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Selects the right regex for the mode
		/// </summary>
		private Regex GetRegex(FilterMode mode) {
			// Any value other than System, including undefined enum values, selects the combined
			// user regex.
			switch(mode) {
				case FilterMode.System:
					return systemIgnoreRegex;
				case FilterMode.User:
				default:
					return userIgnoreRegex;
			}
		}

		/// <summary>
		/// The logger belongs to the class of this static initializer.
		/// </summary>
		private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
