/*
 * Registers the workspace connection manager, the authentication and persistent-connection
 * extensions, and the client-side providers and subscriber into a Unity container, which is either
 * new or one the caller supplies.
 */
using AuthenticatedConnection.Auth;
using AuthenticatedConnection.Factory;
using AuthenticatedConnection.Manager;
using AuthenticatedConnection.Providers;
using Connection.Client;
using Connection.Workspace.Manager;
using Connection.Workspace.Subscribe;
using Unity;

namespace ClientConnection.IOCContainers
{
    public class WorkspaceConnectionManagerContainer : IWorkspaceConnectionManagerContainer
    {
        public virtual IUnityContainer GetContainer(ConnectionInfo clientInfo)
        {
            // A fresh container is created on each call, so each call gets its own singleton
            // manager instance.
            var container = new UnityContainer();

            return GetContainer(container, clientInfo);
        }

        public virtual IUnityContainer GetContainer(IUnityContainer container, ConnectionInfo clientInfo)
        {
            var clientInfoProvider = new Provider.ClientInfoProvider(clientInfo);
		
            // Singleton lifetime means every resolve from this container returns the same manager
            // instance.
            container.RegisterSingleton<IWorkspaceConnectionManager, WorkspaceConnectionManager>();

            container.AddNewExtension<ExternalAuthConnectionManager>();
            container.AddNewExtension<ExternalPersistentConnectionManager>();

            // These are transient registrations, so each resolve creates a new instance.
            container.RegisterType<IAuthorizer, Authorizer>();
            container.RegisterType<IWorkspaceSubscriber, Subscribe.WorkspaceSubscriber>();
            container.RegisterType<IConnectionFactory, ConnectionFactory>();
            container.RegisterType<IProxySettingsProvider, Provider.ProxySettingsProvider>();
            // The provider built above is shared as a single instance, so every resolve sees the
            // given connection settings.
            container.RegisterInstance<IClientInfoProvider>(clientInfoProvider);
            return container;
        }
    }
}
