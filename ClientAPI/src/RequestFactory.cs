/*
 * Sends a request through a sender that the injected factory creates per call. The target is the
 * URI fixed at construction or, when that is null, the URI the request reports. The async form
 * runs the same synchronous send on a thread-pool task.
 */
using System;
using System.Threading.Tasks;
using ClientAPI.Request;
using ClientAPI.Response;
using FluentAssertions;

namespace ClientAPI
{
    public class RequestFactory : IRequestFactory
    {
        private readonly ISenderFactory _sender;
        private readonly Uri _uri;

        public RequestFactory() : this(null, new SenderFactory())
        {
        }

        public RequestFactory(Uri uri) : this(uri, new SenderFactory())
        {
        }

        public RequestFactory(Uri uri, ISenderFactory sender)
        {
            _uri = uri;
            _sender = sender;
        }

        public R Send<R>(Request.Request pRequest) where R : IResponse
        {
            var uri = _uri ?? pRequest.GetUri();
            // Throws an assertion exception when neither URI is set.
            uri.Should().NotBeNull("Request uri is not set");
            return _sender.Create<R>().Send(uri, pRequest.Params, pRequest.Headers, pRequest.File);
        }

        public Task<R> SendAsync<R>(Request.Request pRequest) where R : IResponse
        {
            return Task.Run(() => Send<R>(pRequest));
        }
    }
}
