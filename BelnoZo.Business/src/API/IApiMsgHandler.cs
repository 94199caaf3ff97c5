/*
 * Contract for objects that handle an API response together with its response URL.
 */
namespace BelnoZo.Business.API
{
    public interface IApiMsgHandler
    {
        void handle(BaseApiResponse pResponse, string pResponseUrl);
    }
}
