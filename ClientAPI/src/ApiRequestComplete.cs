/*
 * Callback type handed one finished response, restricted to IResponse types.
 */
using ClientAPI.Response;

namespace ClientAPI
{
    public delegate void ApiRequestComplete<T>(T pResponse) where T : IResponse;
}
