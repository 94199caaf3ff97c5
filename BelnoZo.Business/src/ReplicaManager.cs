/*
 * Keeps one replica per workspace name in a static, process-wide registry and builds each
 * replica's object graph in its own Unity container, backed by a per-workspace SQLite archive
 * under the archives directory. Add creates the database, the initializer and the container, then
 * wraps the resolved replica and indexer in a ReplicaWrapper and subscribes to its closed,
 * sync-required and index-error events. Remove only cancels and closes a wrapper. The dictionary
 * entry is dropped later, in the replicaClosed handler, which disposes the wrapper and
 * unsubscribes first. Initialize must run before Add, because every container registers the static
 * filesystem it stores.
 */
using Logging;
using Logging.Targets;
using BelnoZo.Data;
using DB.Data.Connection;
using SyncLib.Client.DB;
using SyncLib.Client.Replica;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Dornevio.Sync;
using SyncLib.Client.EventSupply;
using SyncLib.Index;
using Sync.Replica;
using Sync.Node;
using Sync.DB;
using IO;
using BelnoZo.Data.Cache;
using Unity;
using Unity.Lifetime;
using IO.filesystem.Watcher;
using BelnoZo.Data.AccountMngr;
using AccessControl;
using AccessControl.Client;
using AccessControl.Client.Path;
using Ignores;
using SyncLib.FileSystem;
using IO.Path;
using SyncLib.Index.Data;
using SyncLib.Archive;
using Utilities.Tasks;
using BelnoZo.Business.Providers;
using SyncLib.Indexing;
using SyncLib.Client.Syncing;
using IO.Filesystem;

namespace BelnoZo.Business
{

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   Manager for replicas. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class ReplicaManager
    {
        /// <summary>   The replica manager. </summary>
        private static readonly ConcurrentDictionary<string, ReplicaWrapper> _replicaManager = new ConcurrentDictionary<string, ReplicaWrapper>();

        private static readonly ConcurrentDictionary<string, IIndexer> _indexers = new ConcurrentDictionary<string, IIndexer>();

        /// <summary>   Occurs when sync required. </summary>
        public static event SyncRequired syncRequired;

        private static readonly ILog log = LogManager.GetClassLogger("ReplicaManager");

        /// <summary>
        /// Stays null until Initialize runs. Each container built by Add registers this value as
        /// IFilesystem and passes it to the permission updater's access filter.
        /// </summary>
        private static IFilesystem fileSystem = null;

        /// <summary>
        /// Only containers built after this call see the new filesystem, because each container
        /// registers the value it finds at build time.
        /// </summary>
        public static void Initialize(IFilesystem pFilesystem)
        {
            fileSystem = pFilesystem;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Adds workspace replica to the replica manager. </summary>
        ///
        /// <exception cref="Exception">    Thrown when an exception error condition occurs. </exception>
        ///
        /// <param name="pWorkspace">       The workspace. </param>
        /// <param name="pLocalReplica">    The local replica. </param>
        ///-------------------------------------------------------------------------------------------------
        public static void Add(Workspace pWorkspace, LocalReplica pLocalReplica, IFilesystemWatcherFactory fswFactory, string pKey, IIgnores pIgnores, LogGroup logs)
        {
            // Created before the try block so that the catch block can also write to the
            // workspace's own sync log.
            ILog wsLog = LogManager.GetNamedLogger(LogTargets.SyncLog(pWorkspace.Name));
            try
            {
                // A second Add for a name that is already registered does nothing, and the
                // existing replica is kept.
                if (!_replicaManager.ContainsKey(pWorkspace.Name))
                {
                    // Forces a trailing separator, so "C:\Work" becomes "C:\Work\". The
                    // initializer's temp path then becomes "C:\Work\.Sync\", which lies inside the
                    // replica root.
                    string replicaPath = pLocalReplica.CurrentPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? pLocalReplica.CurrentPath : $"{pLocalReplica.CurrentPath}{Path.DirectorySeparatorChar}";

                    // The archive database sits at ArchivesDir/<workspace name>.db.
                    // DestroyLocalArchiveDbs later clears and deletes this same path.
                    SqliteInfo pDBInfo = new SqliteInfo($"{Settings.ArchivesDir}{System.IO.Path.DirectorySeparatorChar}{pWorkspace.Name}.db");
                    // Runs before the unit-of-work provider and the container touch the database.
                    DB.SqliteHelper.CreateSQLiteDataBase(pDBInfo, "Archive");

                    // This single provider is shared by the unhandled, replica and ignored event
                    // stores registered in the container.
                    var clientUnitOfWorkProvider = new ClientUnitOfWorkProvider(pDBInfo);

                    var initializer = GetInitializer(pWorkspace, pLocalReplica, replicaPath, pDBInfo, pIgnores);

                    // Building the container also resolves the replica, attaches its event
                    // supplier and registers the workspace's permission updater.
                    var clientContainer = GetClientLocalReplicaContainer(logs, pWorkspace, pLocalReplica, initializer, clientUnitOfWorkProvider);


                    // The replica and the indexer are container-controlled singletons, so these
                    // are the same instances the container already wired together.
                    IClientLocalReplica replica = clientContainer.Resolve<IClientLocalReplica>();
                    IIndexer indexProvider = clientContainer.Resolve<IIndexer>();

                    // Only the concrete ClientLocalReplica gets InitialiseFileSystemActions; other
                    // IClientLocalReplica implementations skip this step.
                    if (replica is ClientLocalReplica)
                    {
                        ((ClientLocalReplica)replica).InitialiseFileSystemActions();
                    }

                    wsLog.Info($"Adding workspace: {pWorkspace.Name} to replica manager");
                    // The wrapper is read back from the dictionary so that the event subscriptions
                    // go onto the instance actually stored there.
                    _replicaManager.TryAdd(pWorkspace.Name, new ReplicaWrapper(pWorkspace, pLocalReplica, replica, fswFactory, pIgnores, indexProvider));

                    ReplicaWrapper replicaWrapper = _replicaManager[pWorkspace.Name];
                    // These three subscriptions are removed again in ReplicaManager_replicaClosed
                    // before the entry is dropped.
                    replicaWrapper.replicaClosed += ReplicaManager_replicaClosed;
                    replicaWrapper.syncRequired += ReplicaManager_syncRequired;

                    indexProvider.IndexError += OnIndexError;
                }
            }
            catch (Exception ex)
            {
                // The caller gets no exception. If the failure comes after the database step, the
                // .db file stays on disk and no entry is added.
                log.Fatal("Could not create client local replica ", ex);
                wsLog.Error($"Replica manager was not able to add workspace: {pWorkspace.Name}", ex);
            }
        }

        /// <summary>
        /// The root comes from CurrentPath as given, without the forced separator. The ignore
        /// filter receives list snapshots of the system and user patterns taken at call time.
        /// </summary>
        private static ClientLocalReplicaInitializer GetInitializer(Workspace pWorkspace, LocalReplica pLocalReplica, string replicaPath, SqliteInfo pDBInfo, IIgnores pIgnores)
        {
            return new ClientLocalReplicaInitializer
            {
                LocationId = Settings.LocationID,
                Root = new System.IO.Abstractions.FileSystem().DirectoryInfo.FromDirectoryName(pLocalReplica.CurrentPath),
                WorkspaceName = pWorkspace.Name,
                Info = pDBInfo,
                Filter = new IgnoreFilter(pIgnores.GetSystemIgnorePatterns().ToList(), pIgnores.GetUserIgnorePatterns().ToList()),
                TempDirectoryPath = $"{replicaPath}.Sync{System.IO.Path.DirectorySeparatorChar}",
            };
        }

        /// <summary>
        /// Every registration uses a container-controlled lifetime, so each service is one instance
        /// per workspace container. The factories run lazily, so registration order only matters
        /// for the eager resolve of the replica near the end.
        /// </summary>
        private static IUnityContainer GetClientLocalReplicaContainer(LogGroup logs, Workspace pWorkspace, LocalReplica pLocalReplica,
            ClientLocalReplicaInitializer initializer, IClientUnitOfWorkProvider pClientUnitOfWorkProvider)
        {
            var container = new UnityContainer();

            container.RegisterInstance<DB.Data.Connection.ISqlLiteInfo>(initializer.Info, new ContainerControlledLifetimeManager());
            // The factory lambdas resolve through the captured container variable instead of the c
            // parameter. Dependencies such as IRootNode, which are registered further down, are
            // therefore found at resolve time.
            container.RegisterFactory<IIndexer>(c =>
                new Indexer(container.Resolve<LogGroup>(),
                            container.Resolve<IRootNode>(),
                            container.Resolve<IClientArchive>(),
                            pWorkspace.Name,
                            container.Resolve<IIndexInfo>(),
                            container.Resolve<IIgnoreFilter>(),
                            container.Resolve<IPathFactory>(),
                            container.Resolve<IPathsToIndex>(),
                            container.Resolve<IClientReplicaChanges>(),
                            container.Resolve<DB.Data.Connection.ISqlLiteInfo>(),
                            container.Resolve<IFileSystemActionsNew>()), new ContainerControlledLifetimeManager());

            // Requests for IArchive are mapped onto the IClientArchive registration that follows.
            container.RegisterType<Sync.Archive.IArchive, IClientArchive>(new ContainerControlledLifetimeManager());
            // The hybrid archive is built over the same root node and SQLite info as the indexer.
            container.RegisterFactory<IClientArchive>(c => new ClientHybridArchive(
                container.Resolve<IRootNode>(),
                pWorkspace.Name,
                container.Resolve<DB.Data.Connection.ISqlLiteInfo>()), new ContainerControlledLifetimeManager());

            container.RegisterFactory<IReplicaSettings>(c => new SyncLib.Client.ClientReplicaSettings(pWorkspace.Name), new ContainerControlledLifetimeManager());
            container.RegisterFactory<IPathsToIndex>(c => new PathsToIndex(container.Resolve<DB.Data.Connection.ISqlLiteInfo>()), new ContainerControlledLifetimeManager());

            container.RegisterFactory<IUnhandledEvents>(c => new UnhandledEvents(pClientUnitOfWorkProvider), new ContainerControlledLifetimeManager());
            container.RegisterFactory<IClientReplicaEvents>(c => new CachedClientReplicaEvents(pClientUnitOfWorkProvider), new ContainerControlledLifetimeManager());
            container.RegisterFactory<IIgnoredEvents>(c => new IgnoredEvents(pClientUnitOfWorkProvider), new ContainerControlledLifetimeManager());

            // Wraps the same indexer singleton that Add resolves and stores in the wrapper.
            container.RegisterFactory<IIndexProvider>(c => new IndexProvider(container.Resolve<IIndexer>()), new ContainerControlledLifetimeManager());
            // Change tracking combines the event stores with the shared ignore filter. The indexer
            // receives this same instance.
            container.RegisterFactory<IClientReplicaChanges>(c =>
                new ClientReplicaChanges(container.Resolve<IClientReplicaEvents>(),
                    container.Resolve<IIgnoreFilter>(),
                    container.Resolve<IIgnoredEvents>(),
                    container.Resolve<IUnhandledEvents>(), pWorkspace.Name), new ContainerControlledLifetimeManager());

            container.RegisterFactory<IFileSystemActionsNew>(c =>
                new FilesystemActionsNew(container.Resolve<IRootNode>(),
                container.Resolve<System.IO.Abstractions.IFileSystem>(),
                container.Resolve<IPathFactory>()), new ContainerControlledLifetimeManager());


            // Reuses a permission updater that PermissionManager already holds for this workspace
            // name. A new one is built only when none exists.
            if (PermissionManager.Instance.TryGetPermissionUpdater(pWorkspace.Name, out var updater))
            {
                container.RegisterInstance(updater, new ContainerControlledLifetimeManager());
            }
            else
            {
                container.RegisterFactory<IPathPermissionUpdater>(c => new PathPermissionUpdater(pWorkspace.Name, container.Resolve<IRelativePathFactory>(), container.Resolve<IAccountIDProvider>(), 2), new ContainerControlledLifetimeManager());
            }

            // ILocalRootNode and IRootNode get two separate LocalRootNode objects over the same
            // directory, so they are not the same instance.
            container.RegisterInstance<ILocalRootNode>(new LocalRootNode(new System.IO.Abstractions.FileSystem().DirectoryInfo.FromDirectoryName(pLocalReplica.CurrentPath)), new ContainerControlledLifetimeManager());
            container.RegisterInstance<IRootNode>(new LocalRootNode(new System.IO.Abstractions.FileSystem().DirectoryInfo.FromDirectoryName(pLocalReplica.CurrentPath)), new ContainerControlledLifetimeManager());

            // Paths are made relative to the IRootNode path, which is the replica's CurrentPath.
            container.RegisterFactory<IPathFactory>(c => GlobalPathFactory.GetRelative().GetFactory(container.Resolve<IRootNode>().Path), new ContainerControlledLifetimeManager());
            container.RegisterFactory<IRelativePathFactory>(c => GlobalPathFactory.GetRelative(), new ContainerControlledLifetimeManager());

            container.RegisterInstance<IAccountIDProvider>(new ClientAccountIDProvider(pWorkspace.Name), new ContainerControlledLifetimeManager());
            // Registers whatever Initialize stored, which is null if Initialize has not been
            // called.
            container.RegisterInstance<IFilesystem>(fileSystem, new ContainerControlledLifetimeManager());

            container.RegisterType<IProgressProvider, ProgressProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<IClientLocalReplica, ClientLocalReplica>(new ContainerControlledLifetimeManager());
            container.RegisterType<IIndexInfo, ClientIndexInfo>(new ContainerControlledLifetimeManager());

            container.RegisterInstance<System.IO.Abstractions.IFileSystem>(new System.IO.Abstractions.FileSystem(), new ContainerControlledLifetimeManager());
            container.RegisterInstance<IIgnoreFilter>(initializer.Filter, new ContainerControlledLifetimeManager());
            container.RegisterInstance<ClientLocalReplicaInitializer>(initializer, new ContainerControlledLifetimeManager());
            container.RegisterInstance<LogGroup>(logs, new ContainerControlledLifetimeManager());
            // This client graph has no remote replica, so IRemoteReplica resolves to null.
            container.RegisterInstance<IRemoteReplica>(null, new ContainerControlledLifetimeManager());

            // This is the first eager resolve, so every dependency of ClientLocalReplica must be
            // registered above this line. The same instance is then also exposed as ILocalReplica.
            IClientLocalReplica pReplica = container.Resolve<IClientLocalReplica>();
            container.RegisterInstance<ILocalReplica>(pReplica, new ContainerControlledLifetimeManager());

            // The event supplier writes to the workspace's sync log and is attached to the replica
            // before the container is returned.
            var eventSupplier = new ClientEventSupplier(pReplica, LogManager.GetNamedLogger(LogTargets.SyncLog(pWorkspace.Name)));
            pReplica.InitializeEventSupply(eventSupplier);

            // Resolves either the reused updater or the factory-built one and activates its access
            // filter with this container's path factory and filesystem.
            IPathPermissionUpdater pUpdater = container.Resolve<IPathPermissionUpdater>();
            pUpdater.ActivateAccessFilter(container.Resolve<IPathFactory>(), container.Resolve<IFilesystem>());
            // PermissionManager keeps the first updater stored for a name, so on a later Add the
            // branch at 175 reuses it.
            PermissionManager.Instance.AddUpdaterIfNotExists(pWorkspace.Name, pUpdater);

            return container;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Removes a workspace from the replica manager. </summary>
        ///
        /// <exception cref="Exception">    Thrown when an exception error condition occurs. </exception>
        ///
        /// <param name="pWorkspaceName">   Name of the workspace. </param>
        ///-------------------------------------------------------------------------------------------------
        public static void Remove(string pWorkspaceName)
        {
            // Unknown names are ignored. The dictionary entry is not removed here; that happens in
            // ReplicaManager_replicaClosed when the wrapper raises replicaClosed.
            if (_replicaManager.ContainsKey(pWorkspaceName))
            {
                // The workspace's dedicated loggers are dropped before the replica is cancelled
                // and closed.
                RemoveReplicaLoggers(pWorkspaceName);
                _replicaManager[pWorkspaceName].Cancel(new DaldeNor.CancellationInfo("Replica Manager", "Remove from workspace"));
                _replicaManager[pWorkspaceName].Close();
                log.Info("Closing replica from manager " + pWorkspaceName);
            }
        }

        /// <summary>
        /// Drops the workspace's four dedicated text logs (sync, index, filesystem and problem). It
        /// only has an effect when the named log factory is an ICachedNamedLogFactory; otherwise
        /// nothing is removed.
        /// </summary>
        private static void RemoveReplicaLoggers(string pWorkspaceName)
        {
            if (LogManager.NamedFactory is ICachedNamedLogFactory logFactory)
            {
                logFactory.RemoveDedicatedNamedTextLog(LogTargets.SyncLog(pWorkspaceName));
                logFactory.RemoveDedicatedNamedTextLog(LogTargets.IndexLog(pWorkspaceName));
                logFactory.RemoveDedicatedNamedTextLog(LogTargets.FilesystemLog(pWorkspaceName));
                logFactory.RemoveDedicatedNamedTextLog(LogTargets.ProblemLog(pWorkspaceName));
            }
        }

        /// <summary>
        /// Re-raises a wrapper's request on the static event. With no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        private static void ReplicaManager_syncRequired(Workspace pWorkspace, IClientLocalReplica pLocalReplica)
        {
            syncRequired?.Invoke(pWorkspace, pLocalReplica);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Event handler. Called by ReplicaManager for replica closed events. </summary>
        ///
        /// <exception cref="Exception">    Thrown when an exception error condition occurs. </exception>
        ///
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        ///-------------------------------------------------------------------------------------------------
        private static void ReplicaManager_replicaClosed(object sender, EventArgs e)
        {
            ILocalReplica replica;
            // The sender must be an ILocalReplica, because its WorkspaceName is the key used to
            // find and remove the entry.
            replica = sender as ILocalReplica;
            if (_replicaManager.ContainsKey(replica.WorkspaceName))
            {
                LogManager.GetNamedLogger(LogTargets.SyncLog(replica.WorkspaceName)).Info(string.Format("Replica removed for workspace: {0}", replica.WorkspaceName));
                // The wrapper is disposed before its events are unsubscribed and before it leaves
                // the dictionary.
                _replicaManager[replica.WorkspaceName]?.Dispose();

                ReplicaWrapper replicaWrapper = _replicaManager[replica.WorkspaceName];

                replicaWrapper.replicaClosed -= ReplicaManager_replicaClosed;
                replicaWrapper.syncRequired -= ReplicaManager_syncRequired;
                // Unsubscribes the same static OnIndexError delegate that Add attached to this
                // indexer.
                replicaWrapper.Indexer.IndexError -= OnIndexError;

                _ = _replicaManager.TryRemove(replica.WorkspaceName, out _);
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Gets a workspace replica from the replica manager. </summary>
        ///
        /// <param name="pWorkspaceName">   Name of the workspace. </param>
        ///
        /// <returns>   The workspace replica. </returns>
        ///-------------------------------------------------------------------------------------------------
        public static IClientLocalReplica Get(string pWorkspaceName)
        {
            // Returns null for a name that was never added or has already been removed after its
            // close.
            if (_replicaManager.ContainsKey(pWorkspaceName))
                return _replicaManager[pWorkspaceName].Replica;
            else
                return null;
        }

        public static IIndexer GetIndexer(string pWorkspaceName)
        {
            // Like Get, returns null for unregistered names; otherwise returns the indexer that
            // was stored in the wrapper by Add.
            if (_replicaManager.ContainsKey(pWorkspaceName))
                return _replicaManager[pWorkspaceName].Indexer;
            else
                return null;
        }
         
        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Removes the sync log file of the workspace from the log folder. </summary>
        ///
        /// <param name="pWorkspace">   Workspace name used for the log file name. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        public static bool DestroySynclogs(Workspace pWorkspace)
        {
            // Targets LogDir/synclog.<workspace name>.txt. An IOException is swallowed and the
            // method still returns true; any other exception is logged and returns false.
            try
            {
                if (System.IO.File.Exists($"{Settings.LogDir}{System.IO.Path.DirectorySeparatorChar}synclog.{pWorkspace.Name}.txt"))
                {
                    System.IO.File.Delete($"{Settings.LogDir}{System.IO.Path.DirectorySeparatorChar}synclog.{pWorkspace.Name}.txt");
                }
            }
            catch (IOException) { /* do nothing */ }
            catch (Exception ex)
            {
                log.Error("Failed to remove new synclogs", ex);
                return false;
            }

            return true;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Removes the local archive DB from the workspace folder. </summary>
        ///
        /// <param name="pWorkspace">   Workspace name used for the db file name. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        public static bool DestroyLocalArchiveDbs(Workspace pWorkspace)
        {
            // Steps run in order: clear events and truncate nodes in one completed unit of work,
            // then close the replica, remove the vault, and delete the .db file. An IOException
            // still yields true.
            try
            {
                // Opens a separate unit of work on the same ArchivesDir/<name>.db path that Add
                // created.
                using (var unitOfWork = new SyncLib.Client.DB.ClientUnitOfWork(new SqliteInfo($"{Settings.ArchivesDir}{System.IO.Path.DirectorySeparatorChar}{pWorkspace.Name}.db")))
                {
                    unitOfWork.Events.Clear();
                    unitOfWork.Nodes.Truncate();

                    unitOfWork.Complete();
                }

                // Closes the replica only after its archive tables are emptied and before the
                // database file is deleted.
                Remove(pWorkspace.Name);
                VaultManager.RemoveVault(pWorkspace.Name, true);

                if (System.IO.File.Exists(string.Format("{0}{1}{2}.db",
                    Settings.ArchivesDir,
                    System.IO.Path.DirectorySeparatorChar,
                    pWorkspace.Name)))
                {
                    System.IO.File.Delete(string.Format("{0}{1}{2}.db",
                        Settings.ArchivesDir,
                        System.IO.Path.DirectorySeparatorChar,
                        pWorkspace.Name));
                }
            }
            catch (IOException) { /* do nothing */ }
            catch (Exception ex)
            {
                log.Error("Failed to remove archive DB", ex);
                return false;
            }

            return true;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Shuts down all workspaces managed by the replica manager. Should
        /// 			be called when application is closed. </summary>
        ///-------------------------------------------------------------------------------------------------

        public static void Shutdown()
        {
            // Enumerating a ConcurrentDictionary does not throw if entries are added or removed
            // while Shutdown runs, such as by a close handler.
            foreach (ReplicaWrapper replica in _replicaManager.Values)
            {
                replica.Shutdown();
            }
        }

        /// <summary>
        /// Does nothing with the error. It is the single static delegate that Add subscribes and
        /// the close handler unsubscribes.
        /// </summary>
        private static void OnIndexError(object sender, IndexerErrorEventArgs e)
        {
        }
    }
}
