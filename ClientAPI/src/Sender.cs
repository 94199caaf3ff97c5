/*
 * Posts one request with WebClient and parses the reply into response type T. Plain requests are
 * sent as form values; requests with a file have their parameters moved into the query string and
 * the file posted through UploadFile. Both paths pass the raw reply bytes to GetResponse, and
 * apiRequestComplete is raised with the result before it is returned.
 */
using ClientAPI.Request;
using ClientAPI.Response;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

namespace ClientAPI
{
    internal class Sender<T> : ISender<T> where T : IResponse
    {
        public event ApiRequestComplete<T> apiRequestComplete;

        public T Send(Uri pUri, NameValueCollection pParams, NameValueCollection pHeaders)
        {
            return Send(pUri, pParams, pHeaders, null);
        }

        public T Send(Uri pUri, NameValueCollection pParams, NameValueCollection pHeaders,
               Request.Object.ApiFile pFile)
        {
            T response;
            try
            {
                using (var client = new WebClient())
                {
                    // Custom headers such as X-API-KEY are placed on the client before either
                    // upload call.
                    client.Headers.Add(pHeaders);
                    if (pFile == null)
                    {
                        client.UploadValuesCompleted += Client_UploadValuesCompleted;
                        response = GetResponse(client.UploadValues(pUri, pParams));
                    }
                    else
                    {
                        // build querystring to append get params for file upload
                        var q = "";
                        // Keys are written as they are and values URL-encoded; for example,
                        // Task=FileUpload and a Path of "a b" give Task=FileUpload&Path=a+b.
                        foreach (var s in pParams.AllKeys)
                        {
                            q += (!string.IsNullOrEmpty(q) ? "&" : "") + s + "=" + HttpUtility.UrlEncode(pParams.Get(s));
                        }
                        // add querystring to uri
                        var uri = new Uri(pUri + "?" + q);
                        response = GetResponse(client.UploadFile(uri, pFile.Path));
                    }


                }
            }
            catch (Exception ex) when (!(ex is Exceptions.NotLoggedOnException))
            {
                // The filter lets NotLoggedOnException propagate, while network and other errors
                // become a Status.Exception result through T's (Status, string) constructor.
                response = (T)Activator.CreateInstance(typeof(T), Status.Exception, ex.Message);
            }

            apiRequestComplete?.Invoke(response);

            return response;

        }

        /// <summary>
        /// Detaches itself before raising apiRequestComplete, so each subscription handles at most
        /// one completion.
        /// </summary>
        private void Client_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            (sender as WebClient).UploadValuesCompleted -= Client_UploadValuesCompleted;
            apiRequestComplete?.Invoke(GetResponse(e.Result));
        }



        /// <summary>
        /// Decodes the reply as UTF-8 and parses it; an ApiException becomes a failure response of T.
        /// </summary>
        private T GetResponse(byte[] pResponse)
        {
            try
            {

                // The reply must be UTF-8 XML, and the decoded text goes to ResponseFactory.
                var xmlResponse = Encoding.UTF8.GetString(pResponse);
                return ResponseFactory.CreateFromXml<T>(xmlResponse);
            }
            catch (ApiException exception)
            {
                // Uses the (Status, string) constructor that T must expose for the failure path.
                return (T)Activator.CreateInstance(typeof(T), exception.Status, exception.Message);
            }
        }
    }
}
