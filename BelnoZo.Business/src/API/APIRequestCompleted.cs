/*
 * Signature for handlers told that an API request has completed.
 */
namespace BelnoZo.Business.API
{
    public delegate void APIRequestCompleted(object sender, ApiRequestEventArgs args);
}
