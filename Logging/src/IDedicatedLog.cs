/*
 * Adds an IsActive state to INamedLog; Activate and DeActivate return IDedicatedLog, allowing
 * chained calls.
 */
namespace Logging
{
    public interface IDedicatedLog : INamedLog
    {
        bool IsActive { get; }
        IDedicatedLog Activate();
        IDedicatedLog DeActivate();
    }
}
