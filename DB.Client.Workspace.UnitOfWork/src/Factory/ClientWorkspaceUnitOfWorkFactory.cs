namespace DB.Client.Workspace.UnitOfWork.Factory
{
    /// <summary>
    /// The factory the workspace code (029) is given: units of work on the default roaming.db and
    /// local.db. Written from its users; the tree has no implementation.
    /// </summary>
    public class ClientWorkspaceUnitOfWorkFactory : IClientWorkspaceUnitOfWorkFacory
    {
        public IClientLocalWorkspaceUnitOfWork GetLocalUnitOfWork() => new ClientLocalWorkspaceUnitOfWork();

        public IClientRoamingWorkspaceUnitOfWork GetRoamingUnitOfWork() => new ClientRoamingWorkspaceUnitOfWork();
    }
}
