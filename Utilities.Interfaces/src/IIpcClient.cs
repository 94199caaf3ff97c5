namespace Utilities.Interfaces
{
    /// <summary>
    /// Interface class for inter process communication - Client interface.
    /// </summary>
    public interface IIpcClient
    {

        /// <summary>
        /// Ask all available listeners to identify/activate.
        /// </summary>
        /// <param name="pListener"></param>
        /// <returns></returns>
        bool find(string pListener);


        /// <summary>
        /// Sets up a channel to a remote listener. Then sends the supplied message.
        /// </summary>
        /// <param name="pListener"></param>
        /// <param name="pIpcMessage"></param>
        /// <param name="pIpcData"></param>
        /// <returns></returns>
        void sendTo(string pListener, IpcMessages pIpcMessage, IpcData pIpcData);
    }
}
