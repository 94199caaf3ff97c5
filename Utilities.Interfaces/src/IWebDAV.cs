/*
 * Contract for connecting a remote WebDAV path to a local path, disconnecting it, and reading info
 * text.
 */
namespace Utilities.Interfaces
{
    public interface IWebDAV
    {
        void connect(string pRemotePath, string pLocalPath, bool pForce, string pUsername, string pPassword);

        void disconnect(string pRemotePath, string pLocalPath, bool pForce);

        string getInfo();
    }
}
