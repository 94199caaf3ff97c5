namespace ClientAPI.Response.Storage.Model
{
    /// <summary>
    /// Size is a long. LastModificationUnixDstamp is settable, unlike the other members.
    /// </summary>
    public interface IFileInfo
    {
        string Name { get; }
        string Path { get; }
        bool IsFolder { get; }
        long Size { get; }
        long LastModificationUnixDstamp { get; set; }
    }
}
