/*
 * Requests to the storage endpoint; all instances share one static address, set by Api.Initialize
 * and null until then.
 */
using System;

namespace ClientAPI.Request
{
    public abstract class StorageRequest : Request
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
