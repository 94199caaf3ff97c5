using System;

namespace Utilities
{
    /// <summary>Written from IPasswordProvider.PasswordChanged: carries the new password.</summary>
    public class PasswordEventArgs : EventArgs
    {
        public PasswordEventArgs(string pPassword)
        {
            Password = pPassword;
        }

        public string Password { get; }
    }
}
