/*
 * Storage request that adds the token directly to Params.
 */
namespace ClientAPI.Request
{
    public class StorageTokenRequest : StorageRequest
    {
        public StorageTokenRequest(string pToken)
        {
            Params.Add("Token", pToken);
        }
    }
}
