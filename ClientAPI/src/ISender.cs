/*
 * Contract that sends parameters and headers to a URI, optionally with a file, returning a typed
 * reply and exposing a completion event.
 */
using ClientAPI.Response;
using ClientAPI.Request.Object;
using System;
using System.Collections.Specialized;

namespace ClientAPI
{
    public interface ISender<T> where T : IResponse
    {
        event ApiRequestComplete<T> apiRequestComplete;
        T Send(Uri pUri, NameValueCollection pParams, NameValueCollection pHeaders);
        T Send(Uri pUri, NameValueCollection pParams, NameValueCollection pHeaders, ApiFile pFile);
    }
}
