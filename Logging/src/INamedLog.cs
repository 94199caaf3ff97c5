/*
 * Adds a LogName string to the ILog contract, alongside its existing Name.
 */
namespace Logging
{
    public interface INamedLog : ILog
    {
        string  LogName { get; }

    }
}
