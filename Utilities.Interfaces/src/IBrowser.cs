namespace Utilities.Interfaces
{
    /// <summary>
    /// Lower-case member names are part of the contract, so implementations must match them
    /// exactly.
    /// </summary>
    public interface IBrowser
    {
        
        /// <summary>
        /// Open an URL in default Browser
        /// </summary>
        /// <param name="pUrl"></param>
        void go(string pUrl);


        /// <summary>
        /// HTTP Post a form
        /// </summary>
        /// <param name="pUrl"></param>
        /// <param name="pPostFields"></param>
        void post(string pUrl, string pPostFields);

    }
}
