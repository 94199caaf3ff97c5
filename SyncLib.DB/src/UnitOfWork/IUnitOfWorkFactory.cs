namespace SyncLib.DB.UnitOfWork
{
    /// <summary>
    /// Both methods return the base contract, so callers of GetWorkspace cannot reach Nodes through
    /// this type.
    /// </summary>
    public interface IUnitOfWorkFactory
    {
        /// <summary>
        /// Get an instance of a base unit of work
        /// </summary>
        IBaseUnitOfWork GetBase();

        /// <summary>
        /// Get an instance of a workspace unit of work
        /// </summary>
        IBaseUnitOfWork GetWorkspace();
    }
}
