namespace Utilities.Interfaces
{
    /// <summary>
    /// The lower-case members init, shutDown and dump form the contract; implementations must keep
    /// these names.
    /// </summary>
    public interface ILogger
    {

        /// <summary>
        /// Void to clear the file.
        /// </summary>
        void init();


        /// <summary>
        /// Void. Make sure some resources will be clean up.
        /// </summary>
        void shutDown();


        /// <summary>
        /// rebuild the member data of the log settings, then make the log operational.
        /// </summary>
        void dump();


    }
}
