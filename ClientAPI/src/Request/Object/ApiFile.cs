/*
 * Names a file to upload; Sender reads Path as the local file to send.
 */
namespace ClientAPI.Request.Object
{
    public class ApiFile
    {
        public ApiFile(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; }
        public string Path { get; }
    }
}
