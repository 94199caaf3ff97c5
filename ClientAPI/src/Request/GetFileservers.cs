/*
 * Controller token request whose Task is its type name, GetFileservers.
 */
namespace ClientAPI.Request
{
    public class GetFileservers : ControllerTokenRequest
    {
        public GetFileservers(string pToken) : base(pToken)
        {
        }
    }
}
