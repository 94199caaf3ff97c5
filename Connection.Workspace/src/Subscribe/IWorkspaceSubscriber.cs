namespace Connection.Workspace.Subscribe
{
    using AuthenticatedConnection.Subscribe;
    using System.Collections.Generic;

    /// <summary>
    /// WorkspaceName and Paths are mutable so one instance can be retargeted between subscribe
    /// calls for different workspaces.
    /// </summary>
    public interface IWorkspaceSubscriber : ISubscriber
    {
        /// <summary>
        /// Retrieve or Set the current workspace name
        /// </summary>
        string WorkspaceName { get; set; }

        /// <summary>
        /// Retrieve or set the paths to subscribe
        /// </summary>
        List<string> Paths { get; set; }
    }
}
