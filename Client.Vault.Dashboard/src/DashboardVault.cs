using Client.Accounts;
using Client.Problems.Sync;
using Client.Problems.Sync.Solution;
using Client.Vault.Offline;
using Ignores;
using Logging;
using Logging.Targets;
using DaldeNor;
using Problems.Sync.Solution;
using SyncLib.Client.Replica;
using SyncLib.DB.Indexing;
using SyncLib.FileSystem;
using SyncLib.Indexing;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Vault;

namespace Client.Vault.Dashboard
{
    /// <summary>
    /// Represents a subset of the features available for the DMC to control.
    /// </summary>
    public class DashboardVault : ClientVault, IDashboardVault
    {
        private bool disposed = false;

        #region Properties
        /// <summary>
        /// Logger
        /// </summary>
        public new LogGroup Logger
        {
            get { return base.Logger; }
            protected set { base.Logger = value; }
        }

        /// <summary>
        /// Local replica database.
        /// </summary>
        public new IClientLocalReplica LocalReplica
        {
            get { return base.LocalReplica; }
            protected set { base.LocalReplica = value; }
        }

        /// <summary>
        /// Local sync problems.
        /// </summary>
        public new IClientSyncProblems SyncProblems
        {
            get { return base.SyncProblems; }
            protected set { base.SyncProblems = value; }
        }

        /// <summary>
        /// Vault ignores.
        /// </summary>
        public new IIgnores Ignores
        {
            get { return base.Ignores; }
            protected set { base.Ignores = value; }
        }
        #endregion

        /// <summary>
        /// Event is initiated when from tray user request manual DMC vault sync
        /// </summary>
        public event EventHandler StartSync;
        #region Constructors
        /// <summary>
        /// Create an instance of a dashboard client DashboardVault instance.
        /// </summary>
        /// <param name="pDescriptor">Vault instance descriptor.</param>
        /// <param name="pLocalReplica">Local Replica to use when the vault is in use. The caller is responsible for opening and closing the local replica instance.</param>
        /// <param name="pRootPath">Vault root path.</param>
        /// <param name="pLocationID">Client location ID.</param>
        /// <param name="pClientVersion">Client version.</param>
        /// <param name="pStorageAPIUrl">Client API URL.</param>
        public DashboardVault(VaultDescriptor pDescriptor, IClientLocalReplica pLocalReplica, IClientAccounts pAccounts,
            string pRootPath, string pLocationID, string pClientVersion, string pStorageAPIUrl, IIgnores pIgnores, IIndexer indexer)
            : base(pDescriptor)
        {
            // Logger must be assigned first, because InitializeSyncProblems later reads its
            // problem log by regex and hands the whole group to the solution factory.
            Logger = LogManager.GetNamedLoggers(LogTargets.SyncLog(WorkspaceName), LogTargets.IndexLog(WorkspaceName), LogTargets.ProblemLog(WorkspaceName), LogTargets.FilesystemLog(WorkspaceName), LogTargets.ApplicationLog);

            Ignores = new Client.Ignores.ClientIgnores(WorkspaceName, new Client.Ignores.SystemIgnores());
            // The caller owns this replica and is responsible for opening and closing it; this
            // class only stores the reference.
            this.LocalReplica = pLocalReplica;

            // This replaces the ClientIgnores built just above, so the injected ignores are the
            // ones passed to the sync problem info provider.
            Ignores = pIgnores;
            Indexer = indexer;

           _ = new FilesystemActionsNew(new global::Sync.Node.LocalRootNode(new FileSystem().DirectoryInfo.FromDirectoryName(pRootPath)), new FileSystem(), LocalReplica.PathFactory);

            // Offline changes must be initialised before sync problems, so the vault's offline
            // state exists before problem handling is built.
            InitializeOfflineChanges();

            // This runs last because it needs Ignores, LocalReplica, Logger and Indexer to be
            // assigned already; moving it earlier would pass unset values to the factory.
            InitializeSyncProblems(pLocationID, pClientVersion, pStorageAPIUrl, pAccounts);
        }

        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            base.DoCancel(confirmCancel, info);
        }
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so base.Dispose runs at most once per instance.
            if (disposed) return;
            disposed = true;

            base.Dispose(disposing);
        }
        #endregion
        #region Initialization
        private void InitializeSyncProblems(string pLocationID, string pClientVersion, string pStorageAPIUrl, IClientAccounts pAccounts)
        {
            ILog log = Logger.GetLogFromRegex(LogTargets.AllProblemLogTag);

            ISyncProblemSolutionInfoProvider oSyncProblemSolutionInfoProvider = new SyncProblemSolutionInfoProvider(WorkspaceName, pLocationID, pClientVersion, pStorageAPIUrl, pAccounts, Ignores);

            SyncProblems = new ClientSyncProblems(new ClientSyncProblemSolutionFactory(LocalReplica, oSyncProblemSolutionInfoProvider, Logger, Indexer), log);
        }
        #endregion

        #region IClientVault Methods
        public override void Sync(string caller, string reason)
        {
            // The dashboard does not sync itself; a manual request only raises StartSync, and
            // caller and reason are not passed on. With no subscribers nothing happens.
            StartSync?.Invoke(this, EventArgs.Empty);
        }

        public override void CancelSync(string caller, string reason)
        {
            throw new NotImplementedException();
        }

        public override Task Import()
        {
            throw new NotImplementedException(); //Main thread will initialize the vault
        }

        public override async Task Open()
        {
           throw new NotImplementedException();

        }

        private void OfflineEvents_Updated(object sender, UpdateEventArgs e) // Called when vault becomes offline
        {
            // Only a failed offline update changes the index status; a successful one leaves it as
            // it is.
            if (!e.Success)
            {
                Indexer.SetIndexStatus(IndexStatus.ShowStoppedIndexingError);
            }
        }

        public override async Task Close()
        {
            await base.Close();
        }

        // if stopIndexig is true then indexig is stopped before closing vault 
        // this should be done when signing out from DMC
        public async Task Close(bool stopIndexig)
        {
            // Used when signing out, so indexing stops before the vault closes.
            if (stopIndexig)
            {
                // Cancellation runs only if the indexer implements ICancellableByToken; otherwise
                // the close goes ahead without stopping indexing.
                await Task.Run(() => (Indexer as ICancellableByToken)?.Cancel(new CancellationInfo("DashboardVault", "Close")));
            }

            await this.Close();
        }

        public override Task Remove()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
