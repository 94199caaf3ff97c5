/*
 * Application-wide contract: lifecycle, dashboard-open and exception events, a two-string
 * servicesCalled event, and a Shutdown call.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IApp
    {
        event ClickEventHandler openDashboard;
        event startedEventHandler started;
        event exitEventHandler exit;
        event exceptionEventHandler encounteredException;
        event genericEventHandler<string, string> servicesCalled;
        void Shutdown();
    }
}
