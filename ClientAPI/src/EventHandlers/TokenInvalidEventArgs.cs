/*
 * Event data carrying an email and password, both fixed at construction and read-only afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.EventHandlers
{
    [ExcludeFromCodeCoverage]
    public class TokenInvalidEventArgs : EventArgs
    {
        public TokenInvalidEventArgs(string email, string password)
        {
            Email = email;
            Password = password;
        }

        public string Email { get; }
        public string Password { get; }
    }
}
