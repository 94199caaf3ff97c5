/*
 * Event arguments that carry only a settable Email string.
 */
using System;

namespace BelnoZo.Business.API
{
    public class InvalidLogonEventArgs : EventArgs
    {
        public string Email { get; set; }

        public InvalidLogonEventArgs()
        {
        }
    }
}
