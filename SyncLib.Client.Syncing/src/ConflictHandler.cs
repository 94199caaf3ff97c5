using Logging;
using SyncLib.DB;
using SyncLib.DB.Models;
using System.Collections.Generic;
using System.Linq;
using IO;
using IO.Path;

namespace SyncLib.Client.Syncing
{
    using Event = SyncLib.DB.Models.Event;
    public struct NewPathEntries
    {
        public List<Event> LocalEvents { get; set; }
        public List<Event> RemoteEvents { get; set; }
        public Dictionary<IPath, RecursivePathInfo> RecursivePaths { get; set; }
    }


    /// <summary>
    /// This class is responsible for handling conflicting events
    /// </summary>
    public class ConflictHandler : IConflictHandler
    {
        private static readonly ILog log = LogManager.GetClassLogger( typeof( ConflictHandler ) );

        private ILog syncLog = null;

        private readonly Client.Replica.IClientLocalReplica localReplica;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConflictHandler()
        {

        }

        public ConflictHandler( ILog externalLog, Client.Replica.IClientLocalReplica pLocalReplica )
        {
            this.syncLog = externalLog;
            this.localReplica = pLocalReplica;
        }



        /// <summary>
        /// Public interface responsible for handling the specified list of conflicts according to framework settings
        /// </summary>
        /// <param name="pEvents">The came list of ICompareEvents on which to solve conflicts</param>
        /// <param name="pAutoSolve">Whether the conflicts left after solving the safe ones are solved automatically as well;
        /// the conflict solution itself is ALWAYS handled in-place on the source list (so no new list is constructed)</param>
        /// <returns>A list of ICompareEvents which could not be solved according to the specified framework conflict resolution policy (if applicable)</returns>
        public List<ICompareEvent> HandleConflicts( List<ICompareEvent> pEvents, bool pAutoSolve )
        {
            List<ICompareEvent> lConflictEvents = pEvents.Where( e => e.IsConflict ).ToList();

            if( lConflictEvents.Count > 0 )
            {
                syncLog?.Info( string.Format( "Detected {0} conflicts.", lConflictEvents.Count ) );

                // remove all conflict events since they will be added back after conflict handling has been done
                pEvents.RemoveAll( e => e.IsConflict );

                // check if any of the conflicting events can be handled automatically
                AutoSolveSafeConflicts( pEvents, lConflictEvents );

                // check if autosolving is on and if there are more conflicts left to handle
                if( pAutoSolve && lConflictEvents.Count > 0 )
                {
                    syncLog?.Info( "Attempting to automatically resolve conflicts..." );

                    // autosolve all remaining conflict types
                    AutosolveAllConflicts( pEvents, lConflictEvents );

                    // inform the user about the result of the autosolve
                    if( lConflictEvents.Count > 0 )
                    {
                        syncLog?.Info( string.Format( "{0} conflicts could not be automatically resolved.", lConflictEvents.Count ) );
                    }
                    else
                    {
                        syncLog?.Info( string.Format( "All conflicts were resolved automatically." ) );
                    }

                    return lConflictEvents;
                }
                else
                {
                    // autosolving not used or there are no conflicts left to handle

                    return lConflictEvents;
                }
            }
            else //  no conflicts detected, just return.
            {
                return lConflictEvents;
            }
        }

        /// <summary>
        /// Automatically solve "safe" conflicts for callers (conflicts which are determined safe to solve without
        /// any user input)
        /// </summary>
        /// <param name="pEvents">Current source list of ICompareEvents</param>
        /// <param name="pConflicts">Current list of conflicting ICompareEvents</param>
        internal void AutoSolveSafeConflicts( List<ICompareEvent> pEvents, List<ICompareEvent> pConflicts )
        {
            // autosolve cases where the local side has deleted the file
            foreach( ICompareEvent lConflictEvent in pConflicts.Where( ce => ce.ConflictTypes.LocalEventType == EventType.FileDeleted ).ToList() )
            {
                switch( lConflictEvent.ConflictTypes.RemoteEventType )
                {
                    // remote deleted conflict with local deleted (both deleted)
                    case EventType.FileDeleted:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                    break;

                    // remote move conflict with local delete
                    case EventType.Moved:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                    break;

                    // all other cases resolve to accepting the remote resolution
                    default:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.RemoteEventType, SyncDirection.UP, SyncPathType.RemoteChange );
                    break;
                }
            }

            // accept file deletion when dealing with move conflicts
            foreach( ICompareEvent lConflictEvent in pConflicts.Where( ce => ce.ConflictTypes.RemoteEventType == EventType.FileDeleted ).ToList() )
            {
                switch( lConflictEvent.ConflictTypes.LocalEventType )
                {
                    // remote deleted conflict with local move
                    case EventType.Moved:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.RemoteEventType, SyncDirection.UP, SyncPathType.RemoteChange );
                    break;

                    case EventType.FileDeleted:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                    break;

                    default:
                        this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                    break;
                }
            }

            // accept remote rename (move) when local has also renamed
            foreach( ICompareEvent lConflictEvent in pConflicts.Where( ce => 
                ce.ConflictTypes.LocalEventType == EventType.Moved &&
                ce.ConflictTypes.RemoteEventType == EventType.Moved ).ToList() )
            {
                this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.RemoteEventType, SyncDirection.UP, SyncPathType.RemoteChange );
            }

            // directory exists events on both sides, accept the remote version
            foreach( ICompareEvent lConflictEvent in pConflicts.Where( ce =>
                ce.Event.GetNodeType() == NodeType.Directory &&
                ce.ConflictTypes.LocalEventType == EventType.FileOrDirectoryExists &&
                ce.ConflictTypes.RemoteEventType == EventType.FileOrDirectoryExists ).ToList() )
            {
                this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.RemoteEventType, SyncDirection.UP, SyncPathType.RemoteChange );
            }
        }

        /// <summary>
        /// Automatically resolves all remaining conflict types using internal rules. Use with caution.
        /// </summary>
        /// <param name="pEvents">Current source list of ICompareEvents</param>
        /// <param name="pConflicts">Current list of conflicting ICompareEvents</param>
        internal void AutosolveAllConflicts( List<ICompareEvent> pEvents, List<ICompareEvent> pConflicts )
        {
            foreach( ICompareEvent lConflictEvent in pConflicts.ToList() )
            {
                // remote wins when the local side has moved the item
                if( lConflictEvent.ConflictTypes.LocalEventType == EventType.Moved )
                {
                    this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.RemoteEventType, SyncDirection.UP, SyncPathType.RemoteChange );
                }
                else if( lConflictEvent.ConflictTypes.RemoteEventType == EventType.Moved )
                {
                    this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                }
                else // all other cases -> the local version wins
                {
                    this.ProvideConflictSolution( pEvents, pConflicts, lConflictEvent, lConflictEvent.ConflictTypes.LocalEventType, SyncDirection.BOTH, SyncPathType.LocalChange );
                }
            }
        }

        /// <summary>
        /// Solves the specified conflicting event using the specified target event type, solution direction, and solution path type (LOCAL solution or REMOTE solution?)
        /// </summary>
        /// <param name="pEvents">The current source list of events to be handled</param>
        /// <param name="pConflicts">The current list of conflicts which have to be solved</param>
        /// <param name="pConflictEvent">A specific conflict to solve</param>
        /// <param name="pTargetEventType">The type of event to be solution. Event is solved using this event type</param>
        /// <param name="pTargetSyncDirection">A sync direction UP/DOWN/BOTH that this solve causes</param>
        /// <param name="pTargetSyncPathType">A sync path type (LOCAL or REMOTE) to use as solution</param>
        private ICompareEvent ProvideConflictSolution( List<ICompareEvent> pEvents, List<ICompareEvent> pConflicts, ICompareEvent pConflictEvent, SyncLib.DB.EventType pTargetEventType, SyncDirection pTargetSyncDirection, SyncPathType pTargetSyncPathType )
        {
            string lWinnerEventType;
            string lLooserEventType;

            string lLocal = pConflictEvent.ConflictTypes.LocalEventType.ToString();
            string lRemove = pConflictEvent.ConflictTypes.RemoteEventType.ToString();

            // construct a conflict solution event using parameters and return for manual use if required
            ICompareEvent lConflictSolutionEvent = this.ConstructConflictSolutionEvent( pConflictEvent, pTargetEventType, pTargetSyncDirection, pTargetSyncPathType );

            // add solution event to source list
            pEvents.Add( lConflictSolutionEvent );

            // remove it from conflictlist as it is no longer considered a conflict
            pConflicts.Remove( pConflictEvent );

            // clean old information since event is resolved now, using new event instead
            if( pTargetSyncPathType == SyncPathType.RemoteChange )
            {
                // remove local event entry for conflict
                localReplica.ReplicaEvents.Delete( lConflictSolutionEvent.Event.Path, SyncPathType.LocalChange );

                lWinnerEventType = lRemove;
                lLooserEventType = lLocal;
            }
            else
            {
                // remove remote event entry for conflict
                this.localReplica.ReplicaEvents.Delete( lConflictSolutionEvent.Event.Path, SyncPathType.RemoteChange );

                lWinnerEventType = lLocal;
                lLooserEventType = lRemove;
            }

            // inform about resolution
            syncLog?.Info( "Autosolved conflict for path [" + lConflictSolutionEvent.Event.Path + "] using the " + pTargetSyncPathType.ToString() + " version with event type: " + lWinnerEventType + ". Other side event type was: " + lLooserEventType + "." );

            return lConflictSolutionEvent;
        }

        /// <summary>
        /// Constructs a ICompareEvent to solve a conflict using the specified parameters
        /// </summary>
        /// <param name="pConflictEvent">Current conflict to solve</param>
        /// <param name="pTargetEventType">Event type to use in solution</param>
        /// <param name="pTargetSyncDirection">Sync direction to use in solution</param>
        /// <param name="pTargetSyncPathType">Sync path type (LOCAL or REMOTE) to use in solution</param>
        private ICompareEvent ConstructConflictSolutionEvent( ICompareEvent pConflictEvent, SyncLib.DB.EventType pTargetEventType, SyncDirection pTargetSyncDirection, SyncPathType pTargetSyncPathType )
        {
            ICompareEvent lConflictSolutionEvent = pConflictEvent;

            //Event 
            lConflictSolutionEvent.Event.SetEventType( pTargetEventType );
            lConflictSolutionEvent.Event.SetSyncDirection( pTargetSyncDirection );
            lConflictSolutionEvent.Event.SetSyncType( pTargetSyncPathType );

            //ICompareEvent
            lConflictSolutionEvent.Force = true;

            lConflictSolutionEvent.ResolveConflict();

            return lConflictSolutionEvent;
        }
    }
}
