/*
 * Contract for sending one log entry with its code, version and operating system.
 */
namespace ClientAPI.DashboardLog
{
    public interface IDashboardLogsApi
    {
        void Log(string locationID, string message, string description, int code, string version, string operatingSystem);
    }
}
