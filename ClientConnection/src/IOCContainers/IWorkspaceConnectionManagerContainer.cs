/*
 * Contract for building a Unity container wired with the workspace connection services for one
 * connection's settings.
 */
using Connection.Client;
using Unity;

namespace ClientConnection.IOCContainers
{
	public interface IWorkspaceConnectionManagerContainer
    {
        IUnityContainer GetContainer(ConnectionInfo clientInfo);
        IUnityContainer GetContainer(IUnityContainer container, ConnectionInfo clientInfo);
    }
}
