/*
 * Sends requests either blocking with sendRequest, or through sendRequestAsync, which reports via
 * ResponseReceived.
 */
namespace Dornevio.DashboardApi
{
    public interface IDashboardApiTask
    {
        IDashboardApiResponse sendRequest(IDashboardApiRequest pRequest);
        void sendRequestAsync(IDashboardApiRequest pRequest);
        event ResponseReceivedEventHandler ResponseReceived;
    }
}
