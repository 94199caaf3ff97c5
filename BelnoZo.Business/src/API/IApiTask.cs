/*
 * A typed API task that handles responses of type T, sends synchronously or asynchronously, and
 * raises OnApiMsgHandled.
 */
namespace BelnoZo.Business.API
{
    public interface IApiTask<T> : IApiMsgHandler where T: BaseApiResponse
    {
        event BaseApiTask<T>.ApiMsgHandledEventHandler OnApiMsgHandled;

        void runHandler(T pResponse);

        void sendAsync();

        T send();
    }
}
