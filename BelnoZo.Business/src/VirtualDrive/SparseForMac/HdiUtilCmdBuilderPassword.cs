/*
 * Holds the password for one command builder as a struct value: SetPassword replaces it whole,
 * GetPassword returns a copy, and the default has an empty Pass with Confirm false, which leaves
 * standard input unused when the command runs.
 */
#region using
using System;
using ErrorHandling;
using DaldeNor;
using Logging;
using IO.Filesystem;
using BelnoZo.Business.VirtualDrive.SparseForMac;
using Utilities;
#endregion
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public class HdiUtilCmdBuilderPassword
    {
        private HdiUtilCmdBuilder.Password _password = new HdiUtilCmdBuilder.Password { Pass = "", Confirm = false };

        public void SetPassword(HdiUtilCmdBuilder.Password password)
        {
            _password = password;
        }

        public HdiUtilCmdBuilder.Password GetPassword()
        {
            return _password;
        }

        /// <summary>
        /// Returns the password text itself, or an empty string when Pass is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (String.IsNullOrEmpty(_password.Pass))
            {
                return string.Empty;
            }

            return _password.Pass;
        }

        private bool NeedConfirmation()
        {
            return _password.Confirm;
        }
    }
}
