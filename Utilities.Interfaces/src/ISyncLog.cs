/*
 * Contract that sets up sync logging from a log directory and workspace name.
 */
namespace Utilities.Interfaces
{
    public interface ISyncLog
    {
        void Configure(string logDir, string workspaceName);
    }
}
