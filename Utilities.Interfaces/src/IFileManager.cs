namespace Utilities.Interfaces
{
    /// <summary>
    /// Takes a single path and returns nothing, so callers get no report of failure.
    /// </summary>
    public interface IFileManager
    {

        /// <summary>
        /// Open windows explorer windows to the given path.
        /// </summary>
        /// <param name="pPath"></param>
        void open(string pPath);

    }
}
