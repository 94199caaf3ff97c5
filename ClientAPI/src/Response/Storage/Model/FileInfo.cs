/*
 * Internal, settable model of one listing entry: name, relative path, folder flag, size and
 * LastModificationUnixDstamp, exposed through IFileInfo.
 */
namespace ClientAPI.Response.Storage.Model
{
    class FileInfo : IFileInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// Relative path
        /// </summary>
        public string Path { get; set; }
        public bool IsFolder { get; set; }
        public long Size { get; set; }
        public long LastModificationUnixDstamp { get; set; }
    }
}
