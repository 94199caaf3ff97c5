/*
 * Controller request that puts the given token into Params through SetToken when constructed.
 */
namespace ClientAPI.Request
{
    public class ControllerTokenRequest : ControllerRequest
    {
        public ControllerTokenRequest(string pToken)
        {
            SetToken(pToken);
        }
    }
}
