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
        OpenFailed
    } ;
}
