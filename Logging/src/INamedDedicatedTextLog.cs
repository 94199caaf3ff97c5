namespace Logging
{
    /// <summary>
    /// A dedicated (switchable) named log that writes to a text file.
    /// </summary>
    public interface INamedDedicatedTextLog : INamedDedicatedLog, INamedTextLog
    {
    }
}
