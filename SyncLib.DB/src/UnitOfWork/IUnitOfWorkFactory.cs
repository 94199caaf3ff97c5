namespace SyncLib.DB.UnitOfWork
{
    public interface IUnitOfWorkFactory
    {
        /// <summary>
        /// Get an instance of a base unit of work
        /// </summary>
        IBaseUnitOfWork GetBase();

        /// <summary>
        /// Get an instance of a workspace unit of work
        /// </summary>
        IWorkspaceUnitOfWork GetWorkspace();
    }
}
