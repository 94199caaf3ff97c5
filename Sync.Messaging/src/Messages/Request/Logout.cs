/*
 * Logout request carrying a token, serialized as "token" and set by the only constructor.
 */
using System.Text.Json.Serialization;
using Messaging.Request;

namespace Sync.Messaging.Messages.Request
{
    public class Logout : RequestMessage
    {
        public Logout(string token)
        {
            Token = token;
        }
        [JsonPropertyName("token")]
        public string Token { get; set; }
    }
}
