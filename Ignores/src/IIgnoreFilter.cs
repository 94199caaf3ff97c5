using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Ignores {
	/// <summary>
	/// A pattern list that is empty, or a regex that is empty, means nothing is filtered out.
	/// </summary>
	public interface IIgnoreFilter {

		/// <summary>
		/// Gives the regex as string for all user defined ignore patterns.
		/// </summary>
		string IgnoreRegexString { get; }

		/// <summary>
		/// Gives the regex as string for all system ignore patterns.
		/// </summary>
		string SystemIgnoreRegexString { get; }

		/// <summary>
		/// Gives all system ignore patterns as list
		/// </summary>
		List<string> SystemIgnoresList { get; }

		/// <summary>
		/// Gives all user ignore patterns as list
		/// </summary>
		List<string> UserIgnoresList { get; }

		/// <summary>
		/// Creates a regular expression with the given patterns.
		/// </summary>
		Regex CreateRegex(List<string> patterns);

		/// <summary>
		/// Filters the string list with the user regexes and yields all strings that don't match the regex.
		/// Filters the string list with the system regexes and yields all strings that don't match the regex.
		/// </summary>
		IEnumerable<string> Filter(IEnumerable<string> stringList, FilterMode mode = FilterMode.User);


		/// <summary>
		/// Filters the string list with the user regexes.
		/// Filters the string list with the system regexes.
		/// </summary>
		/// <param name="stringList">Strings to filter</param>
		/// <param name="ignoredObjects">Output param with all objects removed by the filter</param>
		List<string> Filter(IEnumerable<string> stringList, out List<string> ignoredObjects, FilterMode mode = FilterMode.User);

		/// <summary>
		/// Filters the string list with the user regexes.
		/// Filters the string list with the system regexes.
		/// <param name="str">String to filter</param>
		/// </summary>
		bool Filter(string str, FilterMode mode = FilterMode.User);

		/// <summary>
		/// Filters the object list with the user regexes and yields the objects that don't match the regex.
		/// Filters the object list with the system regexes and yields the objects that don't match the regex.
		/// </summary>
		IEnumerable<T> Filter<T>(IEnumerable<T> objList, Func<T, string> func, FilterMode mode = FilterMode.User);


		/// <summary>
		/// Filters the object list with the user regexes.
		/// Filters the object list with the system regexes.
		/// </summary>
		/// <param name="objList">Objects to filter</param>
		/// <param name="func">Externel func to get the path of the object (Example: filestystem => filesystem.Path)</param>
		/// <param name="ignoredObjects">Output param with all objects removed by the filter</param>
		List<T> Filter<T>(IEnumerable<T> objList, Func<T, string> func, out List<T> ignoredObjects, FilterMode mode = FilterMode.User);

		/// <summary>
		/// Filters the object list with the user regexes.
		/// Filters the object list with the system regexes.
		/// </summary>
		/// <param name="obj">Objects to filter</param>
		bool Filter<T>(T obj, Func<T, string> func, FilterMode mode = FilterMode.User);

		/// <summary>
		/// Sets the ignores patterns
		/// </summary>
		/// <param name="systemIgnores">All system patterns which should be filtered</param>
		/// <param name="userIgnores">All user patterns which should be filtered</param>
		void SetIgnores(List<string> systemIgnores, List<string> userIgnores);
	}
}
