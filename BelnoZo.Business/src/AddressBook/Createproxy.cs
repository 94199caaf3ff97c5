/*
 * Delegate type mapping a URL string to a System.Net WebProxy.
 */
using System.Net;

namespace BelnoZo.Business.AddressBook
{
    public delegate WebProxy Createproxy(string sUrl);
}
