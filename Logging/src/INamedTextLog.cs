namespace Logging
{
    /// <summary>
    /// A named log that writes to a text file (location plus file name).
    /// </summary>
    public interface INamedTextLog : INamedLog, ITextOutput
    {
    }
}
