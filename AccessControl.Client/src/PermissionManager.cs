using System.Collections.Concurrent;
using AccessControl.Client.Path;
using IO.Path;

namespace AccessControl.Client
{
    /// <summary>
    /// Manages path permission updaters.
    /// </summary>
    public class PermissionManager
    {
        /// <summary>
        /// One process-wide instance, created lazily with double-checked locking.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static PermissionManager instance;

        /// <summary>
        /// Returns current <see cref="PermissionManager"/> instance. 
        /// </summary>
        public static PermissionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again under the lock so two threads that both saw null create
                        // only one instance.
                        if (instance == null)
                        {
                            instance = new PermissionManager();
                        }
                    }
                }

                return instance;
            }
        }

        private readonly ConcurrentDictionary<string, IPathPermissionUpdater> workspacePermissions = new ConcurrentDictionary<string, IPathPermissionUpdater>();
        /// <summary>
        /// Set by Initialize; updaters created before it is called receive a null factory.
        /// </summary>
        private IRelativePathFactory pathFactory;

        /// <summary>
        /// Initializes permissions manager instance.
        /// </summary>
        public void Initialize(IRelativePathFactory pathFactory)
        {
            this.pathFactory = pathFactory;
        }

        /// <summary>
        /// Creates a new <see cref="PathPermissionUpdater"/> for specified workspace. 
        /// </summary>
        /// <param name="pWorkspaceName">The workspace name.</param>
        /// <param name="pAccountIDProvider">The <see cref="IAccountIDProvider"/></param>
        /// <param name="delaySeconds">The delay in seconds before queued changes are processed.</param>
        /// <returns>Returns the <see cref="PathPermissionUpdater"/>.</returns>
        public IPathPermissionUpdater CreatePermissionUpdaterIfNotExists(string pWorkspaceName, IAccountIDProvider pAccountIDProvider, double delaySeconds)
        {
            IPathPermissionUpdater result = null;
            if (workspacePermissions.ContainsKey(pWorkspaceName) && workspacePermissions.TryGetValue(pWorkspaceName, out result))
            {
                return result;
            }

            // Two callers may race here for one name. TryAdd lets only one win, and the loser
            // returns the stored updater, so all callers share one updater per workspace.
            var permissions = new PathPermissionUpdater(pWorkspaceName, pathFactory, pAccountIDProvider, delaySeconds);

            if (workspacePermissions.TryAdd(pWorkspaceName, permissions)) return permissions;

            workspacePermissions.TryGetValue(pWorkspaceName, out result);
            return result;
        }

        /// <summary>
        /// Add an <see cref="IPathPermissionUpdater"/> 
        /// </summary>
        /// <param name="workspaceName">The workspace name.</param>
        /// <param name="updater">The <see cref="IPathPermissionUpdater"/></param>
        public void AddUpdaterIfNotExists(string workspaceName, IPathPermissionUpdater updater)
        {
            // TryAdd never replaces, so an existing updater is kept even if another call adds
            // between the check and the add.
            if (!(workspacePermissions.ContainsKey(workspaceName)))
            {
                workspacePermissions.TryAdd(workspaceName, updater);
            }
        }

        /// <summary>
        /// Tries to get the permissions updater for the specified workspace.
        /// </summary>
        /// <param name="workspaceName">The workspace name.</param>
        /// <param name="updater">The <see cref="IPathPermissionUpdater"/> instance.</param>
        /// <returns>True if exists, false if not.</returns>
        public bool TryGetPermissionUpdater(string workspaceName, out IPathPermissionUpdater updater)
        {
            return workspacePermissions.TryGetValue(workspaceName, out updater);
        }
    }
}
