/*
 * Builds a Unity dependency-injection container for workspace connections, with a new container on
 * each call. The workspace connection manager is registered as a singleton, so every resolve from
 * one container shares it. The authorizer, subscriber, connection factory and proxy settings
 * provider are registered without a lifetime, so Unity creates a new one per resolve. The given
 * connection info is wrapped once and registered as an instance.
 */
using AuthenticatedConnection.Auth;
using AuthenticatedConnection.Factory;
using AuthenticatedConnection.Manager;
using AuthenticatedConnection.Providers;
using Connection.Client;
using Connection.Workspace.Manager;
using Connection.Workspace.Subscribe;
using BelnoZo.Presentation.Provider;
using BelnoZo.Presentation.Subscribe;
using Unity;

namespace BelnoZo.Presentation.IOCContainers
{
	internal class WorkspaceConnectionManagerContainer
	{
		public IUnityContainer GetContainer(ConnectionInfo clientInfo)
		{
			// Wrapped before the container exists so that one provider object is shared by every
			// resolve from this container.
			ClientInfoProvider infoProvider = new ClientInfoProvider(clientInfo);

			IUnityContainer container = new UnityContainer();

			container.RegisterSingleton<IWorkspaceConnectionManager, WorkspaceConnectionManager>();
			// Two container extensions are added alongside the plain registrations; what they
			// register is defined by the extension types.
			container.AddNewExtension<ExternalAuthConnectionManager>();
			container.AddNewExtension<ExternalPersistentConnectionManager>();
			container.RegisterType<IAuthorizer, Authorizer>();
			container.RegisterType<IWorkspaceSubscriber, WorkspaceSubscriber>();

			container.RegisterType<IConnectionFactory, ConnectionFactory>();
			container.RegisterType<IProxySettingsProvider, ProxySettingsProvider>();
			container.RegisterInstance<IClientInfoProvider>(infoProvider);

			return container;
		}
	}
}
