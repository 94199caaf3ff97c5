/*
 * ApiException subtype that can also carry the email and password of a failed logon.
 */
using ClientAPI.Response;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class NotLoggedOnException : ApiException
    {
        /// <summary>
        /// Leaves Email and Password null and takes ApiException's message, e.g. "Api exception:
        /// NotLoggedIn"; the other constructors use "Token invalid NotLoggedIn".
        /// </summary>
        public NotLoggedOnException(Status status) : base(status)
        {
        }

        public NotLoggedOnException(Status status, string email, string password) :
            base(status, $"Token invalid {status}")
        {
            Email = email;
            Password = password;
        }

        public NotLoggedOnException(Status status, string email, string password, Exception exception) :
            base(status, $"Token invalid {status}", exception)
        {
            Email = email;
            Password = password;
        }

        public string Email { get; }
        public string Password { get; }
    }
}
