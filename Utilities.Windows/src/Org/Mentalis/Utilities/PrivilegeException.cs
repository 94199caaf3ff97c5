using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;

namespace Org.Mentalis.Utilities
{
	/// <summary>
	/// This class is thrown when a method requires a security priviledge that is not owned by the calling thread.
	/// </summary>
	public class PrivilegeException : Exception
	{
		/// <summary>
		/// Constructs a new PrivilegeException object.
		/// </summary>
		public PrivilegeException()
		{
		}

		/// <summary>
		/// Constructs a new PrivilegeException object.
		/// </summary>
		/// <param name="message">The error message to display to the user.</param>
		public PrivilegeException(string message) : base(message)
		{
		}
	}
}
