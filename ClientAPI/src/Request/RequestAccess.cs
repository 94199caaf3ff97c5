/*
 * Sends both a Token parameter and an X-API-KEY header, unlike SetToken or SetApiKey, which keep
 * only one.
 */
namespace ClientAPI.Request
{
    public class RequestAccess : ControllerRequest
    {
        public RequestAccess(string pToken, string pApiKey)
        {
            Params.Add("Token", pToken);
            Headers.Add("X-API-KEY", pApiKey);
        }
    }
}
