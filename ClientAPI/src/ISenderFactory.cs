/*
 * Contract that creates a sender bound to one response type T.
 */
using ClientAPI.Response;

namespace ClientAPI
{
    public interface ISenderFactory
    {
        ISender<T> Create<T>() where T : IResponse;
    }
}
