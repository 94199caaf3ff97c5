using System;
using System.Collections.Specialized;
using System.Linq;

namespace ClientAPI.Request
{
    /// <summary>
    /// Common parameters, headers and task name for every request.
    /// </summary>
    public abstract class Request
    {
        public Request()
        {
            // GetTask is virtual and runs here before derived constructors, so overrides must not
            // rely on subclass state.
            Params = new NameValueCollection
                {
                    { "Task", GetTask() }
                };
            Headers = new NameValueCollection();
        }
        public abstract Uri GetUri();

        public Object.ApiFile File { get; set; }
        public NameValueCollection Params { get; set; }
        public NameValueCollection Headers { get; set; }

        /// <summary>
        /// By default the task is the runtime class name, so renaming a class changes the wire
        /// task.
        /// </summary>
        public virtual string GetTask()
        {
            return GetType().Name;
        }

        /// <summary>
        /// sets the api key passed to receiver
        /// </summary>
        /// <param name="apiKey"></param>
        public void SetApiKey(string apiKey)
        {
            // remove token that was needed to be set earlier
            if (Params.AllKeys.Contains("Token"))
            {
                // Token and API key are exclusive; setting one clears the other.
                Params.Remove("Token");
            }
            if (Headers.AllKeys.Contains("X-API-KEY"))
            {
                Headers.Set("X-API-KEY", apiKey);
            }
            else
            {
                Headers.Add("X-API-KEY", apiKey);
            }
        }

        /// <summary>
        /// sets the token passed to receiver
        /// </summary>
        /// <param name="token"></param>
        public void SetToken(string token)
        {
            // remove api that was needed to be set earlier
            if (Headers.AllKeys.Contains("X-API-KEY"))
            {
                Headers.Remove("X-API-KEY");
            }
            if (Params.AllKeys.Contains("Token"))
            {
                Params.Set("Token", token);
            }
            else
            {
                Params.Add("Token", token);
            }
        }

    }
}
