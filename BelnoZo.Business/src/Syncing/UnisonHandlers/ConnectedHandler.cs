/*
 * Signals a successful connection when a whole input is Unison's `Connected [//... -> //...]`
 * line.
 */
using System.Text.RegularExpressions;

namespace BelnoZo.Business.Syncing.UnisonHandlers
{
    public class ConnectedHandler : RegexHandler
    {
        protected override string Pattern => @"^Connected \[//.*/ -\> //.*\]$";

        protected override void executeMatch(IHandlerCallback pHandlerCallback, Match match)
        {
            pHandlerCallback.onSuccessfulConnection();
        }
    }
}
