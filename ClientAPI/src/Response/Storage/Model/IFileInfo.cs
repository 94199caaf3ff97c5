namespace ClientAPI.Response.Storage.Model
{
    /// <summary>
    /// Size is an int. LastModificationUnixDstamp is settable, unlike the other members.
    /// </summary>
    public interface IFileInfo
    {
        string Name { get; }
        string Path { get; }
        bool IsFolder { get; }
        int Size { get; }
        long LastModificationUnixDstamp { get; set; }
    }
}
