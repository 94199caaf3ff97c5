/*
 * Contract for finding a web proxy for a URL, optionally autodetected.
 */
using System.Net;

namespace Utilities.Interfaces
{
    public interface IProxyDetector
    {
        WebProxy detect(string pUrl, bool pUseAutodetect);

    }
}
