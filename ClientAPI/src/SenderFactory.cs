/*
 * Creates a new Sender for response type T on each call.
 */
using ClientAPI.Response;

namespace ClientAPI
{
    internal class SenderFactory : ISenderFactory
    {
        public ISender<T> Create<T>() where T : IResponse
        {
            return new Sender<T>();
        }
    }
}
