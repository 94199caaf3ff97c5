namespace BelnoZo.Business
{
    /// <summary>
    /// Workspace lifecycle: Opening ends in Open or OpenFailed.
    /// </summary>
    public enum WorkspaceState
    {
        Closed,
        Open,
        Opening,
        OpenFailed,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        Active = 100
    } ;
}
