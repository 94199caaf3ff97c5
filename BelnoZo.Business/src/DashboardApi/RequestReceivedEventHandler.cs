/*
 * Signature for handlers of received dashboard API requests.
 */
namespace BelnoZo.Business.DashboardApi
{
    public delegate void RequestReceivedEventHandler(IDashboardApiRequest pRequest);
}
