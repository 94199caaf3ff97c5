/*
 * Reports a lost connection when the text ends with Unison's lost-connection fatal error. Any text
 * after that phrase prevents the match.
 */
namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class ConnectionLostHandler : Handler
    {
        protected override bool match(string pInfo)
        {
            return pInfo.EndsWith("Fatal error: Lost connection with the server");
        }

        protected override void execute(IHandlerCallback pHandlerCallback, string pInfo)
        {
            pHandlerCallback.onNoConnection();
        }
    }
}
