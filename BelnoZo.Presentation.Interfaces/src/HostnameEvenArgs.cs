using System;
using BelnoZo.Branding;

namespace BelnoZo.Presentation.Interfaces
{
    // Written from its callers (068 SetHostnameController/Invoker): the host name the user entered.
    public class HostnameEvenArgs : EventArgs
    {
        public string Hostname { get; }

        public HostnameEvenArgs(string hostname)
        {
            Hostname = hostname;
        }
    }

    // Written from its callers (068 SetHostnameController/Invoker): the country the user chose.
    public class CountryEvenArgs : EventArgs
    {
        public Country Country { get; }

        public CountryEvenArgs(Country country)
        {
            Country = country;
        }
    }
}
