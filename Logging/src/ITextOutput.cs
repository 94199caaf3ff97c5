namespace Logging
{
    /// <summary>
    /// Location and FileName are kept separate, matching the location and fileName parameters of
    /// INamedLogFactory.
    /// </summary>
    public interface ITextOutput
    {
        
        string Location { get; }
        string FileName { get; }

    }
}
