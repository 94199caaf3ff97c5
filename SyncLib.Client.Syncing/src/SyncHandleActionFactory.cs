using IO;
using SyncLib.DB;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Creates an ISyncHandleAction that matches an object type and event type
    /// </summary>
    public class SyncHandleActionFactory : ISyncHandleActionFactory
    {
        #region Singleton

        /// <summary>
        /// Mutex object for sync (singleton)
        /// </summary>
        private static object _Syncroot = new object();

        /// <summary>
        /// The instance
        /// </summary>
        private static SyncHandleActionFactory _Instance = null;

        /// <summary>
        /// Gets the <see cref="SyncHandleActionFactory" /> instance (singleton)
        /// </summary>
        /// <value>
        /// The <see cref="SyncHandleActionFactory" /> instance (singleton)
        /// </value>
        public static SyncHandleActionFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Syncroot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new SyncHandleActionFactory();
                        }
                    }
                }

                return _Instance;
            }
        }
        #endregion

        #region Constructors

        ///<summary>
        ///Create a new instance of SyncHandleActionFactory
        ///</summary>
        ///<remarks>Intentionally left private since the class implements the singleton pattern</remarks>
        private SyncHandleActionFactory() { }
        #endregion

        #region Sync handlers

        /// <summary>
        /// Creates an instance of <see cref="ISyncHandleAction" /> depending on the type
        /// </summary>
        /// <param name="handler">The handler that are passed to the sync handle action</param>
        /// <param name="token">A cancellationtoken to stop the sync</param>
        /// <returns>A specific syncaction</returns>
        public ISyncHandleAction CreateAction(ISyncHandler handler, System.Threading.CancellationToken token)
        {
            // Builds a key such as "File.New" or "Directory.RevertDeleted" from the node type and
            // the event type name; any node type other than Directory counts as File.
            var typeString = handler.CompareEvent.Event.GetNodeType() == NodeType.Directory ? "Directory" : "File";
            var eventTypeString = handler.CompareEvent.Event.GetEventType().ToString();
            var handlerString = $"{typeString}.{eventTypeString}";

            // The value read here is never used, so storage events take the same switch as every
            // other event.
            if (handler.CompareEvent.Event.GetSyncType() == SyncPathType.Storage)
            {
                var isRevert = handler.CompareEvent.Event.IsRevertEvent;
            }

            // Keys must match the event type enum names exactly, because a renamed enum member
            // silently falls through to default.
            switch (handlerString)
            {
                case "Directory.New":
                    return new CreateDirectorySyncHandleAction(handler, token);
                    
                case "Directory.Deleted":
                    return new DeletedDirectorySyncHandleAction(handler, token);
                    
                // Data and property updates share one action type; they are not told apart here.
                case "Directory.DataUpdated":
                case "Directory.PropertiesUpdated":
                    return new DirectorySyncHandleAction(handler, token);
                    
                case "File.Deleted":
                    return new DeleteFileSyncHandleAction(handler, token);
                    
                case "File.New":
                    return new CreateFileSyncHandleAction(handler, token);
                    
                case "File.DataUpdated":
                case "File.PropertiesUpdated":
                    return new FileSyncHandleAction(handler, token);
                    
                // All four directory revert kinds map to the same action type, and so do all four
                // file revert kinds below.
                case "Directory.RevertNew":
                    return new RevertDirectorySyncHandleAction(handler, token);
                   
                case "Directory.RevertDeleted":
                    return new RevertDirectorySyncHandleAction(handler, token);
                    
                case "Directory.RevertDataUpdated":
                    return new RevertDirectorySyncHandleAction(handler, token);

                case "Directory.RevertPropertiesUpdated":
                    return new RevertDirectorySyncHandleAction(handler, token);
                    
                case "File.RevertDeleted":
                    return new RevertFileSyncHandleAction(handler, token);

                case "File.RevertNew":
                    return new RevertFileSyncHandleAction(handler, token);


                case "File.RevertDataUpdated":
                    return new RevertFileSyncHandleAction(handler, token);

                case "File.RevertPropertiesUpdated":
                    return new RevertFileSyncHandleAction(handler, token);

                // Unknown combinations give null, so callers must check the result before queuing
                // or linking it.
                default:
                    return null;
                    
            }
        }
        #endregion
    }
}
