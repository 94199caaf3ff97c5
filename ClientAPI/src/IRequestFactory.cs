/*
 * Contract that sends one request and returns its reply typed as R.
 */
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI
{
    public interface IRequestFactory
    {
        R Send<R>(Request.Request pRequest) where R : IResponse;
    }
}
