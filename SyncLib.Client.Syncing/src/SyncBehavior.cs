using Logging;
using Sync.Replica;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Abstract base class for syncing behaviors on different platforms
    /// </summary>
    public abstract class SyncBehavior : ISyncBehavior
    {
        /// <summary>
        /// One class logger named for SyncBehavior, shared by every subtype.
        /// </summary>
        private static readonly ILog Log = LogManager.GetClassLogger( typeof( SyncBehavior ) );

        /// <summary>
        /// External Log
        /// </summary>
        protected ILog syncLog = null;

        /// <summary>
        /// LocalReplica Property
        /// </summary>
        protected ILocalReplica localReplica { get; private set; }

        /// <summary>
        /// RemoteReplica Property
        /// </summary>
        protected IRemoteReplica remoteReplica { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localReplica">The LocalReplica Object</param>
        /// <param name="remoteReplica">The RemoteReplica Object</param>
        public SyncBehavior( ILocalReplica localReplica,
                             IRemoteReplica remoteReplica )
        {
            // Both replicas have private setters, so only these constructors assign them.
            this.localReplica = localReplica;
            this.remoteReplica = remoteReplica;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localReplica">The LocalReplica Object</param>
        /// <param name="remoteReplica">The RemoteReplica Object</param>
        /// <param name="log">External Logger</param>
        public SyncBehavior( ILocalReplica localReplica,
                             IRemoteReplica remoteReplica,
                             ILog log )
            : this( localReplica, remoteReplica )
        {
            // Set after the chained constructor has assigned both replicas.
            this.syncLog = log;
        }

        /// <summary>
        /// The actual syncing execution in concrete subtype classes
        /// </summary>
        public abstract void SyncReplicas();
    }

    public class ClientSyncBehavior : SyncBehavior
    {
        /// <summary>
        /// Holds the local replica viewed as ILoadable, and stays null when it is null or not
        /// ILoadable.
        /// </summary>
        private DaldeNor.ILoadable loadableLocalReplica;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localReplica">The LocalReplica Object</param>
        /// <param name="remoteReplica">The RemoteReplica Object</param>
        public ClientSyncBehavior( ILocalReplica localReplica,
                                   IRemoteReplica remoteReplica )
            : base( localReplica, remoteReplica )
        {
            // Runs after the base constructor, so Setup sees the replica passed in.
            Setup();
        }

        public ClientSyncBehavior( ILocalReplica localReplica,
                                   IRemoteReplica remoteReplica,
                                   ILog log )
            : base( localReplica, remoteReplica, log )
        {
            Setup();
        }

        private void Setup()
        {
            // Only an ILoadable local replica is cast and stored here; any other leaves the field
            // unset.
            if( this.localReplica != null && this.localReplica is DaldeNor.ILoadable )
            {
                loadableLocalReplica = this.localReplica as DaldeNor.ILoadable;
            }
        }

        /// <summary>
        /// The actual syncing execution in concrete subtype classes
        /// </summary>
        public override void SyncReplicas()
        {
        }
    }
}
