/*
 * Keeps workspaces in a thread-safe dictionary keyed by workspace name and offers adding,
 * removing, lookup and merging on it. Removing an entry disposes the stored workspace, and
 * explicit disposal of the collection disposes every remaining one. UpdateAvailableWorkspaces
 * merges by name, adding new entries and relabelling existing ones. Conversion from WorkspaceInfo,
 * the active list and cancellation belong to subclasses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Logging;
using Vault;
using DaldeNor;
using Workspace.Factory;
using Workspace.Info;

namespace Workspace
{
    public abstract class Workspaces <WorkspaceType, VaultType> 
    : CriticalCancelation,
      IWorkspacesInfo<WorkspaceType, VaultType>,
      IWorkspaces<WorkspaceType, VaultType> 
      where WorkspaceType: class, IWorkspace<VaultType> 
      where VaultType: class, IVault
    {
        #region Implementation
        /// <summary>
        /// The Application log.
        /// </summary>
        protected readonly ILog applicationLog;
        /// <summary>
        /// The workspace info controller.
        /// </summary>
        protected IWorkspaceInfoController<WorkspaceType, VaultType> workspaceInfoController;

        /// <summary>
        /// Workspace factory to use.
        /// </summary>
        /// <value>The workspace factory.</value>
        protected IWorkspaceFactory<
        WorkspaceType, 
        VaultType,
        IWorkspaceCreateDescriptor> workspaceFactory {
            get;
            set;
        }

        /// <summary>
        /// The info controller is not assigned here and stays null unless a derived class sets it.
        /// </summary>
        public Workspaces (
            ILog applicationLog,
            IWorkspaceFactory<WorkspaceType, VaultType, Factory.IWorkspaceCreateDescriptor> facory)
        {
            workspaceFactory = facory;
            this.applicationLog = applicationLog;
        }

        ~Workspaces ()
        {
            Dispose (false);
        }

        /// <summary>
        /// Workspaces collection.
        /// </summary>
        protected ConcurrentDictionary<string, WorkspaceType> workspaces = 
            new ConcurrentDictionary<string, WorkspaceType> ();

        /// <summary>
        /// Deferred: the dictionary values are read only when enumeration begins.
        /// </summary>
        public IEnumerable<WorkspaceType> GetAllWorkspaces ()
        {
            foreach (WorkspaceType workspaceInfo in workspaces.Values) {
                yield return workspaceInfo;
            }
        }

        /// <summary>
        /// A workspace whose name is already a key is rejected: both TryAdd attempts fail and false
        /// comes back, so adding a second "docs" leaves the first one in place. A null name makes
        /// TryAdd throw.
        /// </summary>
        public virtual Boolean Add (WorkspaceType workspace)
        {
            if (! workspaces.TryAdd(workspace.Name, workspace)) {
                // try again!?!?
                if (! workspaces.TryAdd(workspace.Name, workspace)) {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Removes the entry that has the argument's name, which may be a different instance, and
        /// disposes the stored instance that was removed.
        /// </summary>
        public virtual Boolean Remove (WorkspaceType workspace)
        {
            WorkspaceType w;
            if (workspaces.TryRemove (workspace.Name, out w)) {
                w.Dispose ();
                return true;
            }
            return false;
        }

        public virtual Boolean Remove (string name)
        {
            WorkspaceType w;
            if (workspaces.TryRemove (name, out w)) {
                w.Dispose ();
                return true;
            }
            return false;
        }

        bool disposed = false;

        /// <summary>
        /// Contained workspaces are disposed only on explicit disposal and not on the finalizer
        /// path; repeat calls return early.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposed)
                return;
            else {
                if (disposing) {
                    foreach (WorkspaceType workspace in workspaces.Values)
                        workspace.Dispose ();
                }
            }

            base.Dispose (disposing);
            disposed = true;
        }


        /// <summary>
        /// Update with the specified Workspace.
        /// Will override an existing Workspace or
        /// Add the workspace.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public void UpdateAvailableWorkspaces (WorkspaceType workspace)
        {
            WorkspaceType oldWorkspace;

            // Existing entries are kept and only relabelled. For a stored "docs" labelled Old and
            // an incoming "docs" labelled New, ChangeLabel("New") runs on the stored one and the
            // incoming object is dropped.
            if (workspaces.TryGetValue (workspace.Name, out oldWorkspace)) {
                if (oldWorkspace.Label != workspace.Label)
                    oldWorkspace.ChangeLabel (workspace.Label);
            } else {
                // A false result, when another thread added the name first, is ignored.
                workspaces.TryAdd (workspace.Name, workspace);
            }
        }

        /// <summary>
        /// The parameter hides the dictionary field, so the loop walks the argument.
        /// </summary>
        public void UpdateAvailableWorkspaces (IEnumerable<WorkspaceType> workspaces)
        {
            foreach (WorkspaceType workspace in workspaces)
                UpdateAvailableWorkspaces (workspace);
        }

        /// <summary>
        /// Scans all values instead of using the key, returning null when no name matches.
        /// </summary>
        public WorkspaceType GetByName (string name)
        {
            return workspaces.Values.FirstOrDefault (ws => ws.Name == name);
        }

        /// <summary>
        /// Returns the first match found by a linear scan, or null.
        /// </summary>
        public WorkspaceType GetByID (Guid id)
        {
            return workspaces.Values.FirstOrDefault (ws => ws.ID == id);
        }

        #endregion Implementation

        public abstract IEnumerable<WorkspaceType> GetActiveWorkspaces ();

        public abstract void UpdateAvailableWorkspaces (WorkspaceInfo workspaceInfo);
        public abstract void UpdateAvailableWorkspaces (IEnumerable<WorkspaceInfo> workspaceInfoCollection);

        protected abstract override void DoCancel (ConfirmCancel confirmCancel, CancellationInfo info);
    }
}
