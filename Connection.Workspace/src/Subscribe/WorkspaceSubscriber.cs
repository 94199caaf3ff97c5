namespace Connection.Workspace.Subscribe
{
    using System.Collections.Generic;
    using AuthenticatedConnection.Subscribe;

    /// <summary>
    /// Przestrzeń robocza subskrypcji .
    /// </summary>
    public abstract class WorkspaceSubscriber : Subscriber, IWorkspaceSubscriber
    {
        /// <summary>
        /// Pobiera lub ustawia nazwę przestrzeni roboczej.
        /// </summary>
        /// <value>
        /// The name przestrzeni roboczej.
        /// </value>
        public string WorkspaceName { get; set; }

        /// <summary>
        /// Pobiera lub ustawia ścieżki.
        /// </summary>
        /// <value>
        /// The ścieżki.
        /// </value>
        public List<string> Paths { get; set; }

        /// <summary>
        /// Inicjalizuje nową instancję <see cref="WorkspaceSubscriber"/> class.
        /// </summary>
        public WorkspaceSubscriber()
        {
        }

        /// <summary>
        /// Inicjalizuje nową instancję <see cref="WorkspaceSubscriber"/> class.
        /// </summary>
        /// <param name="workspaceName">Name of the workspace.</param>
        /// <param name="pPaths">The p paths.</param>
        public WorkspaceSubscriber(string workspaceName, List<string> pPaths)
        {
            // The name is stored as given; null or empty is not rejected here.
            this.WorkspaceName = workspaceName;
            // The list is kept by reference, so later changes by the caller show through Paths.
            this.Paths = pPaths;
        }
    }
}
