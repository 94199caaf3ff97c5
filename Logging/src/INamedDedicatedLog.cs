namespace Logging
{
    /// <summary>
    /// A named log that can be switched on and off.
    /// </summary>
    public interface INamedDedicatedLog : IDedicatedLog
    {
    }
}
