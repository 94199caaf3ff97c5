/*
 * Resolves a path string to its absolute form using .NET full-path rules.
 */
namespace Utilities.MacOS
{
	public class Path : Interfaces.IPath
	{
		#region IPath implementation
		public string expandShortPathName (string pShortName)
		{
			return System.IO.Path.GetFullPath (pShortName);
		}
		#endregion
	}
}
