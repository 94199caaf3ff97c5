/*
 * Searches E2F links by prefix through FilterBy and FilterValue, sent to the controller with no
 * token.
 */
namespace ClientAPI.Request
{
    public class SearchE2FLinkRequest : ControllerRequest
    {

        public SearchE2FLinkRequest(string prefix)
        {
            Params.Add("FilterBy", "Prefix");
            Params.Add("FilterValue", prefix);
        }

        public override string GetTask()
        {
            return "SearchE2FLink";
        }
    }
}
