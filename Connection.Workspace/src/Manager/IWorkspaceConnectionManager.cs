namespace Connection.Workspace.Manager
{
    using AuthenticatedConnection;
    using AuthenticatedConnection.Events;
    using AuthenticatedConnection.Manager;
    using AuthenticatedConnection.Providers;
    using Messaging.Client;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds at most one connection per workspace name; create calls for an existing name are
    /// no-ops, and remove calls always return true.
    /// </summary>
    public interface IWorkspaceConnectionManager
    {
        /// <summary>
        /// Occurs when [conected].
        /// </summary>
        event EventHandler<ConnectedEventArgs> Conected;

        /// <summary>
        /// Occurs when [disconnected].
        /// </summary>
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="providers">The providers.</param>
        /// <param name="hostname">The hostname.</param>
        /// <param name="pKeepAliveSeconds">The p keep alive seconds.</param>
        void OpenConnection(AuthConnectionProviders providers, string hostname, int pKeepAliveSeconds);

        /// <summary>
        /// Begründet die Verbindung für die Workspace.
        /// </summary>
        /// <param name="workspaceName">The Workspace</param>
        /// <param name="pSubscribePaths">The subscriped Paths</param>
        /// <param name="hostname">The Hostname</param>
        /// <param name="providers">The Providers</param>
        /// <param name="pKeepAliveSeconds">hold the Connection for seconds</param>
        void CreateConnectionForWorkspace(string workspaceName, List<string> pSubscribePaths, string hostname, WorkspaceConnectionProviders providers, int pKeepAliveSeconds);

        /// <summary>
        /// Begründet die Verbindung für die Workspace. Async
        /// </summary>
        /// <param name="workspaceName">The Workspace</param>
        /// <param name="pSubscribePaths">The subscriped Paths</param>
        /// <param name="hostname">The Hostname</param>
        /// <param name="providers">The Providers</param>
        /// <param name="pKeepAliveSeconds">hold the Connection for seconds</param>
        Task CreateConnectionForWorkspaceAsync(string workspaceName, List<string> pSubscribePaths, string hostname, WorkspaceConnectionProviders providers, int pKeepAliveSeconds);

        /// <summary>
        /// Gets the existing connection for workspace.
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <returns>
        /// Current connection to the workspace; throws if it does not exist so far
        /// </returns>
        ISyncClient GetExistingConnectionForWorkspace(string workspaceName);

        /// <summary>
        /// Determines whether [is connected to workspace] [the specified workspace].
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <returns>
        ///   <c>true</c> if [is connected to workspace] [the specified workspace]; otherwise, <c>false</c>.
        /// </returns>
        bool ConnectionExistsForWorkspace(string workspaceName);

        /// <summary>
        /// Die Verbindung zu Workspace entfernen.
        /// </summary>
        /// <param name="workspaceName">Name der Workspace.</param>
        /// <returns>Always <c>true</c></returns>
        bool RemoveConnectionForWorkspace(string workspaceName);

        /// <summary>
        /// Die Verbindung zu Workspace entfernen Async
        /// </summary>
        /// <param name="workspaceName">Name der Workspace.</param>
        /// <returns>Always <c>true</c></returns>
        Task<bool> RemoveConnectionForWorkspaceAsync(string workspaceName);

    }
}
