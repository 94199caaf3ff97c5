// Added: the workspace factory ClientWorkspaces is given (it calls CreateWorkspace); the tree has no
// implementation. It hands over to ClientWorkspace.Create, which stores or updates the workspace's rows.
using System;
using DB.Client.Workspace.UnitOfWork.Factory;
using IO.Path;

namespace Client.Workspace.Factory
{
    public class ClientWorkspaceFactory<TClientWorkspace, TClientVault>
        : global::Workspace.Factory.WorkspaceFactory<TClientWorkspace, TClientVault, IClientWorkspaceCreateDescriptor>
        where TClientWorkspace : class, IClientWorkspace<TClientVault>
        where TClientVault : class, Client.Vault.IClientVault
    {
        private readonly IRelativePathFactory relativePathFactory;
        private readonly IClientWorkspaceUnitOfWorkFacory unitOfWorkFactory;

        public ClientWorkspaceFactory(IRelativePathFactory relativePathFactory, IClientWorkspaceUnitOfWorkFacory unitOfWorkFactory)
        {
            this.relativePathFactory = relativePathFactory;
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public override TClientWorkspace CreateWorkspace(Guid ID, IClientWorkspaceCreateDescriptor vaultDescriptor) =>
            ClientWorkspace<TClientWorkspace, TClientVault>.Create(ID, relativePathFactory, unitOfWorkFactory, vaultDescriptor);
    }
}
