/*
 * Contract for building a web proxy for a URL, with optional checks.
 */
using System.Net;

namespace Utilities.Interfaces
{
    public interface ICreateProxy
    {
        WebProxy create(string pUrl, bool pCheckReachability, bool pAutoDetect);
    }
}
