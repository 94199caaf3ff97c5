/*
 * Request carrying a token, serialized as "token".
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class Auth : RequestMessage
    {
        /// <summary>
        /// The parameterless constructor leaves Token null until it is assigned.
        /// </summary>
        public Auth()
        {
        }

        public Auth(string token)
        {
            Token = token;
        }
        
        [JsonPropertyName("token")]
        public string Token { get; set; }
    }
}
