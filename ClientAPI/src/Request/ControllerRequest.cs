/*
 * Requests to the controller endpoint; all instances share one static address, set by
 * Api.Initialize through SetUri and null before that.
 */
using System;

namespace ClientAPI.Request
{
    public abstract class ControllerRequest : Request
    {
        private static Uri _objUri;
        public override Uri GetUri()
        {
            return _objUri;
        }

        public static void SetUri(Uri pUri)
        {
            _objUri = pUri;
        }
    }
}
