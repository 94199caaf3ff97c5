/*
 * Defines the client-side vault base, where derived classes supply importing, opening, removing
 * and syncing, and this class links the local replica's archive and disk view to an offline-change
 * scan that ends in a sync request. Calls must come in order: LocalReplica and Indexer are set
 * first, then InitializeOfflineChanges builds OfflineEvents and subscribes to indexing, then
 * CheckOfflineChanges subscribes to scan results and scans from the replica root. Close detaches
 * both handlers, and cancellation fans out to the syncer, the replica and the indexer. VaultInfo
 * gets sync state and ETA through OnSynInfoChanged, and DriveState gives several spellings to
 * shared values.
 */
using System;
using AccessControl.Client.Path;
using Client.Problems.Sync;
using Client.Vault.Offline;
using Ignores;
using IO;
using IO.Path;
using Logging;
using MoreLinq;
using DaldeNor;
using Sync;
using Sync.Archive;
using Sync.Node;
using Sync.Replica;
using SyncLib.Archive;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.FileSystem;
using SyncLib.Index;
using SyncLib.Indexing;
using System.IO.Abstractions;
using Logging.Targets;
using SyncLib.DB.Indexing;
using Vault;

namespace Client.Vault
{
    /// <summary>
    /// Backed by int, running from Closed = 0 up to Failed = 19; names written with = reuse an
    /// earlier value instead of taking a new one, and default(DriveState) is Closed.
    /// </summary>
    public enum DriveState
    {
        Closed,
        Open,
        Opening,
        OpenFailed,
        // Added: the drive states the business layer (065 workspaces, connection manager) sets and reads.
        enUp, enUnmounted, enDisabled, mounted, outOfSpace,
        // Added: the drive states the presentation layer (068 workspace and account tasks, sync, dashboard) sets and
        // reads; kinds of their own, but for the spellings of states above.
        AccessDenied, Connected, Connecting, Encrypted, Locked, MountFailed, Offline, Ok, Online,
        /// <summary>
        /// Mounted and MOUNTED both equal mounted (7), and Unmounted equals enUnmounted (5), so
        /// they compare equal and can't be separate cases in one switch.
        /// </summary>
        MountingOrCreating, Failed, Mounted = mounted, MOUNTED = mounted, Unmounted = enUnmounted,
        // The opened drive: set as MountedOrOpened (068 WorkspaceTask), read as enUp, Initialized (065), LOCAL, OPEN,
        // Running and Active (068: a write, invite, link or widget right counts on an open workspace only).
        OPEN = enUp, Initialized = enUp, MountedOrOpened = enUp, LOCAL = enUp, Running = enUp, Active = enUp
    } 
    /// <summary>
    /// Derived classes must assign LocalReplica, Indexer and VaultInfo before the offline-change,
    /// permission and sync-info members run, since those members dereference them.
    /// </summary>
    public abstract class ClientVault : global::Vault.Vault, IClientVault
    {
        /// <summary>
        /// Passed as the caller argument whenever this class requests a sync itself.
        /// </summary>
        private const string CALLER = "Vault";
        protected readonly ILog applicationLog;
        /// <summary>
        /// Lets Dispose do its work once; later calls return at once.
        /// </summary>
        private bool disposed = false;

        public abstract System.Threading.Tasks.Task Import();

        public abstract System.Threading.Tasks.Task Open();

        public abstract System.Threading.Tasks.Task Remove();

        /// <summary>
        /// This class calls it after a successful partial index and after each offline scan, with
        /// CALLER and a reason string.
        /// </summary>
        public abstract void Sync(string caller, string reason);

        public abstract void CancelSync(string caller, string reason);

        protected LogGroup Logger { get; set; }

        public VaultInfo VaultInfo { get; protected set; }

        public IClientSyncInfo ClientInfo { get; protected set; }

        /// <summary>
        /// May be null; DoCancel only cancels it when present.
        /// </summary>
        public Syncer<IClientSyncInfo> Syncer { get; protected set; }

        public IOfflineEvents OfflineEvents { get; protected set; }

        protected IClientLocalReplica LocalReplica { get; set; }

        protected IClientSyncProblems SyncProblems { get; set; }

        protected IIgnores Ignores { get; set; }

        public SyncLib.Indexing.IIndexer Indexer { get; set; }

        public Uri StorageUrl { get; protected set; }

        
        public ClientVault(VaultDescriptor descriptor)
            : base(descriptor.Name, descriptor.Label)
        {
            applicationLog = descriptor.Logs.GetLog(LogTargets.ApplicationLog);
            Indexer?.Load();
        }

        protected void InitializeOfflineChanges()
        {
            // The disk view is rooted at the replica's root and shares the replica's path factory,
            // which OfflineChanges also receives, so disk and archive children are keyed by paths
            // from the same factory.
            var filesystemActions = new FilesystemActionsNew(
                new LocalRootNode(
                    new FileSystem().DirectoryInfo.FromDirectoryName(LocalReplica.PathFactory.Root)),
                new System.IO.Abstractions.FileSystem(),
                LocalReplica.PathFactory);
            // OfflineChanges gets the replica's ignore filter for disk listings, and OfflineEvents
            // writes through the replica's change handler and archive.
            OfflineEvents = new OfflineEvents(new OfflineChanges(LocalReplica.Archive, filesystemActions, LocalReplica.PathFactory, LocalReplica.IgnoreFilter),
                LocalReplica.ReplicaChanges,
                LocalReplica.Archive);
            // Subscribed here and removed in Close; the Updated handler is attached separately, by
            // CheckOfflineChanges.
            Indexer.IndexingCompleted += Indexer_IndexingCompleted;
        }

        /// <summary>
        /// Expects InitializeOfflineChanges to have run, since OfflineEvents is dereferenced here;
        /// virtual, so derived classes can add their own teardown.
        /// </summary>
        public virtual System.Threading.Tasks.Task Close()
        {
            OfflineEvents.Updated -= OfflineEvents_Updated;
            Indexer.IndexingCompleted -= Indexer_IndexingCompleted;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// The empty relative path stands for the replica root, so the whole tree is scanned
        /// synchronously, and Sync is requested before this returns unless another scan was already
        /// running.
        /// </summary>
        public void CheckOfflineChanges()
        {
            OfflineEvents.Updated += OfflineEvents_Updated;
            OfflineEvents.Update(LocalReplica.PathFactory.CreateFromRelativePath(""));
        }

        private void Indexer_IndexingCompleted(object sender, IndexerCompletedEventArgs e)
        {
            // Only successful partial indexes request a sync; a failed index or an
            // IndexType.Complete result does not.
            if (e.Success && e.IndexType != IndexType.Complete)
                Sync(CALLER, "Vault indexed");
        }

        private void OfflineEvents_Updated(object sender, UpdateEventArgs e)
        {
            // A failed scan marks the index as NoIndex, which the log line calls a full index
            // fallback; the sync below is requested on success and failure alike.
            if (!e.Success)
            {
                Indexer.SetIndexStatus(IndexStatus.NoIndex);
                applicationLog.Info("Gathering off-line changes failed, full index fallback");
            }

            Sync(CALLER, "Vault off-line changes checked");
        }

        /// <summary>
        /// The sync state goes through VaultState, while the ETA is stored directly on VaultInfo.
        /// </summary>
        protected void OnSynInfoChanged(object o, SyncerEventArgs e)
        {
            VaultInfo.SetSyncState(e.Info.SyncState);
            VaultInfo.SetEta(e.Info.Eta);
        }

        /// <summary>
        /// Each component is cancelled in its own try, so a throw is only logged at debug level and
        /// stops neither the other components nor the base cancel; null components are skipped.
        /// </summary>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            { 
                Syncer?.Cancel(info);
            }
            catch (Exception e)
            {
                applicationLog?.Debug($"{info} failed to cancel Syncer in vault:{WorkspaceName}", e);
            }

            try
            {
                LocalReplica?.Cancel(info);
            }
            catch (Exception e)
            {
                applicationLog?.Debug($"{info} failed to cancel Syncer in vault:{WorkspaceName}", e);
            }

            try
            {
                Indexer?.Cancel(info);
            }
            catch (Exception e)
            {
                applicationLog?.Debug($"{info} failed to cancel Indexer in vault:{WorkspaceName}", e);
            }

            base.DoCancel(confirmCancel, info);
        }


        /// <summary>
        /// Repeat calls return at once; the indexer is disposed and cleared only when disposing is
        /// true, and the base Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                Indexer.Dispose();
                Indexer = null;
            }
            disposed = true;
            base.Dispose(disposing);
        }


        /// <summary>
        /// LocalReplica must be set, since the data goes straight to its permission updater.
        /// </summary>
        public void UpdatePermissions(PathPermissionUpdater.PermissionData data)
        {
            this.LocalReplica.PermissionUpdater.UpdateDelayed(data);
        }
    }

    public class VaultInfo
    {
        public bool IsSyncing { get; internal set; }

        public VaultState VaultState { get; internal set; }

        public ReadonlyEta Eta { get; internal set; }

        internal void SetSyncState(SyncState syncState)
        {
            VaultState.SetSyncState(syncState);
        }

        internal void SetDrivState(DriveState driveState)
        {
            VaultState.SetDriveState(driveState);
        }

        internal void SetEta(ReadonlyEta eta)
        {
            Eta = eta;
        }
    }

    public class VaultState
    {
        private event System.EventHandler StatusChanged;

        internal void SetSyncState(SyncState state)
        {
            UpdateState(state);
        }

        internal void SetDriveState(DriveState state)
        {
            UpdateState(state);
        }
        private void UpdateState(SyncState state)
        {
        }

        private void UpdateState(DriveState state)
        {
        }
    }

    public interface IClientVault : IVault
    {
        IOfflineEvents OfflineEvents { get; }

        Uri StorageUrl { get; }

        VaultInfo VaultInfo { get; }

        SyncLib.Indexing.IIndexer Indexer { get; }

        System.Threading.Tasks.Task Import();

        System.Threading.Tasks.Task Open();

        System.Threading.Tasks.Task Close();

        System.Threading.Tasks.Task Remove();

        void CheckOfflineChanges();

        void UpdatePermissions(PathPermissionUpdater.PermissionData data);
    }

    public interface ISyncableVault
    {
        void Sync(string caller, string reason);

        void CancelSync(string caller, string reason);
    }


    public class ClientVaultEventArgs
    {
        public IClientVault Vault { get; }

        public ClientVaultEventArgs(IClientVault pVault)
        {
            Vault = pVault;
        }
    }
}
