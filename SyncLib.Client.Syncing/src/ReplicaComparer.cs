/*
 * Compares the local and remote replicas and turns their differences into compare events, each
 * tied to a stored database event. FindNewChanges gathers the new events under a path, saves the
 * remote ones, filters ignored remote events, runs the event comparer and then expands recursive
 * paths. HandleRecursiveChanges hands that expansion to RecursiveState. RecursiveState gathers the
 * full state under a path and compares it. It caches the nodes and replaces the stored remote
 * events for that path, then stores new local and remote events. It maps every comparison result
 * to a saved event. Between steps, ThrowWhenCancelled checks both the inherited cancellation state
 * and a token supplied through SetToken.
 */
using AccessControl.Path;
using Logging;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IO.Helpers;
using IO.Path;
using DaldeNor;
using Sync.Replica;
using DbEvent = SyncLib.DB.Models.Event;

namespace SyncLib.Client.Syncing
{
    public class ReplicaComparer : CancellableByToken, IReplicaComparer
    {
        const string CALLER = nameof(ReplicaComparer);
        /// <summary>
        /// Built in the constructor from the local replica's PathFactory; it reduces the recursive
        /// paths to the ones that HandleRecursiveChanges walks.
        /// </summary>
        private readonly PathPrioritizer pathOptimizer;

        /// <summary>
        /// Set only by the constructor that takes an external log, so every use is
        /// null-conditional.
        /// </summary>
        internal ILog syncLog;

        internal IClientLocalReplica localReplica;
        internal IClientRemoteReplica remoteReplica;
        internal IPathPermissions permissions;

        internal ISyncNodeCache syncNodeCache;
        internal IEventComparer eventComparer;
        internal ISyncEventGatherer syncEventGatherer;

        /// <summary>
        /// Pairs the stored local-change and remote-change event for one path key;
        /// GetEventsDictionary fills it and RecursiveState reads it.
        /// </summary>
        protected class EventCombo
        {
            public DbEvent Local { get; set; }
            public DbEvent Remote { get; set; }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(ReplicaComparer));

        public ReplicaComparer(IClientLocalReplica local, IClientRemoteReplica remote, IPathPermissions permissions, ISyncNodeCache syncNodeCache, IEventComparer eventComparer, ISyncEventGatherer syncEventGatherer)
        {
            this.localReplica = local;
            this.remoteReplica = remote;
            this.permissions = permissions;
            this.syncNodeCache = syncNodeCache;
            this.eventComparer = eventComparer;
            this.syncEventGatherer = syncEventGatherer;
            this.pathOptimizer = new PathPrioritizer(localReplica.PathFactory);
        }

        public ReplicaComparer(IClientLocalReplica local, IClientRemoteReplica remote, IPathPermissions permissions, ISyncNodeCache syncNodeCache, IEventComparer eventComparer, ISyncEventGatherer syncEventGatherer, ILog externalLog) : this(local, remote, permissions, syncNodeCache, eventComparer, syncEventGatherer)
        {
            syncLog = externalLog;
        }

        /// <summary>
        /// Stays None until SetToken is called, so ThrowWhenCancelled then relies on the inherited
        /// state alone.
        /// </summary>
        private CancellationToken externalCancellationToken = CancellationToken.None;

        public List<ICompareEvent> FindNewChanges(IPath path)
        {
            // A null path means the whole replica: a rootless path is built from the local root
            // with an empty relative part.
            if(path == null)
            {
                path = GlobalPathFactory.GetRootless().CreateFromRelativePath(this.localReplica.Root.Root.Path, "");
            }

            var entries = syncEventGatherer.GetNewEventsFromPath(path);
            ThrowWhenCancelled();
            // Starts loading the archive cache in the background when more than 1000 new events
            // arrive in total; 600 local plus 401 remote gives 1001 and triggers it, while 500
            // plus 500 does not.
            if(entries.LocalEvents.Count + entries.RemoteEvents.Count > 1000)
            {
                RequestCachedArchiveLoad();
            }
            // Remote events are saved before the ignore filter runs, so ignored remote events are
            // stored as well; only the filtered list reaches the comparer.
            localReplica.ReplicaChanges.SaveEvents(entries.RemoteEvents);
            entries.RemoteEvents = localReplica.IgnoreFilter.Filter(entries.RemoteEvents, e => e.Path, Ignores.FilterMode.RelativePath).ToList();
            remoteReplica.SetGetEventsConfirmation();

            ThrowWhenCancelled();

            var comparedEvents = eventComparer.Compare(entries);

            ThrowWhenCancelled();

            // Must run after the comparison, because recursive results already present in
            // comparedEvents are dropped there.
            var recursiveChanges = HandleRecursiveChanges(entries, comparedEvents);

            // Deletes the stored events that carry either recursive mode once their paths have
            // been expanded above.
            localReplica.ReplicaChanges.DeleteEventsWithRecursiveMode(RecursiveMode.OnlyRecursive);
            localReplica.ReplicaChanges.DeleteEventsWithRecursiveMode(RecursiveMode.AddAndDelete);

            ThrowWhenCancelled();

            return comparedEvents.Concat(recursiveChanges).ToList();
        }

        private List<ICompareEvent> HandleRecursiveChanges(NewPathEntries resultEntries, List<ICompareEvent> newChanges)
        {
            // Maps each recursive path's mode to a prioritizer option: None to None, OnlyRecursive
            // to KeepFirstPath, AddAndDelete to KeepLongestPath; any other mode throws.
            var prioritizerList = resultEntries.RecursivePaths.ToDictionary(kv => kv.Key, kv =>
            {
                switch (kv.Value.Mode)
                {
                    case RecursiveMode.None:
                        return PathPrioritizerOptions.None;
                    case RecursiveMode.OnlyRecursive:
                        return PathPrioritizerOptions.KeepFirstPath;
                    case RecursiveMode.AddAndDelete:
                        return PathPrioritizerOptions.KeepLongestPath;
                    default:
                        throw new InvalidCastException("Could not convert value from \"RecursiveMode\" to \"OptimizeOptions\"");
                }
            });

            // Keyed by the string path key so GetEventTypeForPath can match by prefix;
            // ToDictionary throws if two recursive paths share a key.
            Dictionary<String, EventType> eventTypePerPathKey = resultEntries.RecursivePaths.ToDictionary(kv => kv.Key.Key, kv => kv.Value.EventType);
            var pathsToExecute = pathOptimizer.KeepRelevantRecursivePaths(prioritizerList);
            if (pathsToExecute.Count > 0)
            {
                syncLog?.Info($"Recursive paths found get all recorsive nodes for {pathsToExecute.Count} Path(s)");
            }

            List<ICompareEvent> recursiveChanges = new List<ICompareEvent>();
            foreach(IPath rPath in pathsToExecute)
            {
                ThrowWhenCancelled();
                // Passes true so the comparer knows these entries come from a recursive event.
                var rChanges = RecursiveState(rPath, true);

                SetRevertEventIfNeeded(rChanges);

                EventType eventTypeOfPath = GetEventTypeForPath(rPath, eventTypePerPathKey);

                // ToList forces the lazy iterator, so the event types are overwritten and
                // cancellation is checked at this point.
                var rChangesOverriddenEventType = UpdateCompareEventsEventType(rChanges, eventTypeOfPath).ToList();

                // Direct changes take precedence: if newChanges already holds "a/b", the recursive
                // event for "a/b" is removed so the path appears only once.
                rChangesOverriddenEventType.RemoveAll(re => newChanges.Any(nc => nc.Event.PathKey == re.Event.PathKey));

                recursiveChanges.AddRange(rChangesOverriddenEventType);
            }
            return recursiveChanges;
        }

        private void SetRevertEventIfNeeded(List<ICompareEvent> events)
        {
            // Without a permissions object no event is marked as a revert.
            if(permissions == null)
            {
                return;
            }
            foreach(var e in events)
            {
                // Every event whose path is anything other than Forbidden gets IsRevertEvent set
                // to true.
                if( permissions.HighestAccessType(localReplica.PathFactory.CreateRelativePath(e.Event.Path)) != AccessType.Forbidden)
                {
                    e.Event.IsRevertEvent = true;
                }
            }
        }

        /// <summary>
        /// Gets the EventType for the <see cref="IPath"/>. Chooses the longest matching key from pathKeysWithType.
        /// Returns Skip when none is found.
        /// </summary>
        /// <param name="path"><see cref="IPath"/> for the looked for Event</param>
        /// <param name="pathKeysWithType">Dictionary of PathKeys and EventType</param>
        private EventType GetEventTypeForPath(IPath path, Dictionary<String, EventType> pathKeysWithType)
        {
            var keys = pathKeysWithType.Select(o => o.Key).ToList();
            // When path.Key is empty no separator is added, so every key starts with it and
            // matches.
            var pathWithSeperator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);
            // Keys only match when they start with the path plus a separator, so "a/b" does not
            // match "a/bc". The path's own key also matches.
            var directChildren = keys.Where(k => k == path.Key || k.StartsWith(pathWithSeperator)).ToList();
            if (directChildren.Count == 0)
            {
                //There is no direct child, therefore no event type was detected
                return EventType.Skip;
            }
            if (directChildren.Count == 1)
            {
                return pathKeysWithType[directChildren[0]];
            }
            //There are several children, choosing the longest path key
            var longestPath = directChildren.OrderByDescending(k => k.Length).FirstOrDefault();

            return pathKeysWithType[longestPath];
        }

        /// <summary>
        /// A lazy iterator: each event is changed in place only as it is enumerated, with a
        /// cancellation check before each one.
        /// </summary>
        private IEnumerable<ICompareEvent> UpdateCompareEventsEventType(IEnumerable<ICompareEvent> events, EventType eventType)
        {
            foreach(var e in events)
            {
                ThrowWhenCancelled();
                e.Event.SetEventType(eventType);
                yield return e;
            }
        }

        public List<ICompareEvent> RecursiveState(IPath path)
        {
            // Asking for the state of the whole replica counts as a large sync, so the archive
            // cache load is requested first.
            if(path == null)
            {
                RequestCachedArchiveLoad();
            }
            // Passes false because no recursive event started this walk.
            return RecursiveState(path, false);
        }

        private List<ICompareEvent> RecursiveState(IPath path, bool hasRecursiveEvent)
        {
            if(path == null)
            {
                path = localReplica.GetIPathFromRelativePath("");
            }
            var entries = syncEventGatherer.GetRecursiveEventsFromPath(path);

            ThrowWhenCancelled();

            var result = eventComparer.Compare(entries, hasRecursiveEvent);

            ThrowWhenCancelled();

            // Node caching is skipped when no cache was supplied.
            syncNodeCache?.AddLocalRange(entries.LocalNodes);
            syncNodeCache?.AddRemoteRange(entries.RemoteNodes);

            ThrowWhenCancelled();

            syncLog?.Info("Removing old remote events...");
            // Deletes the stored remote-change events under this path before the new ones are
            // written, so the remote side reflects only this state.
            RemoveEventsByPathAndSyncType(path, SyncPathType.RemoteChange);
            
            ThrowWhenCancelled();

            syncLog?.Info("Saving new local and remote events...");

            var (eventsToCreateLocal, eventsToCreateRemote) = GetEventsToGreateList(result);

            ThrowWhenCancelled();

            // Existing local events, keyed by path key, are passed to AddEvents as the ones to
            // ignore when creating local events.
            var eventsToIgnore = GetEventsToIgnoreInCreation(entries.LocalEvents);

            ThrowWhenCancelled();

            var savedEvents = localReplica.ReplicaChanges.AddEvents(eventsToCreateLocal, eventsToIgnore);

            ThrowWhenCancelled();

            SaveIgnoredRemoteEvents(entries.RemoteEvents);

            // Remote events are added with an empty ignore set.
            savedEvents.AddRange(localReplica.ReplicaChanges.AddEvents(eventsToCreateRemote, new Dictionary<string, DbEvent>()));

            remoteReplica.SetGetEventsConfirmation();

            ThrowWhenCancelled();

            // Saved events come first, so for the same key an existing local event from entries
            // replaces a just-saved local one in the Local slot.
            var syncEventsByPath = GetEventsDictionary(savedEvents.Concat(entries.LocalEvents));

            List<ICompareEvent> mappedResult = new List<ICompareEvent>();

            // Each comparison result must map to a stored event, with the local one preferred over
            // the remote. A null event info or a missing key throws and aborts the whole state.
            foreach (ICompareInfo compareInfo in result)
            {
                ThrowWhenCancelled();

                DbEvent ev = null;
                if (compareInfo.EventInfo == null)
                {
                    throw new InvalidOperationException("Client event info was null ");
                }

                if (syncEventsByPath.ContainsKey(compareInfo.EventInfo.PathKey))
                {
                    var combo = syncEventsByPath[compareInfo.EventInfo.PathKey];
                    if (combo.Local != null)
                    {
                        ev = combo.Local;
                    }
                    else if (combo.Remote != null)
                    {
                        ev = combo.Remote;
                    }
                }

                if (ev != null)
                {
                    mappedResult.Add(new CompareEvent(ev, compareInfo));
                }
                else
                {
                    throw new InvalidOperationException("event info path was not found in the events");
                }
            }

            return mappedResult;
        }

        private void SaveIgnoredRemoteEvents(List<DbEvent> remoteEvents)
        {
            if (remoteEvents.Count > 0)
            {
                // The out list receives the events the ignore rules matched; only those are saved
                // here.
                localReplica.IgnoreFilter.Filter(remoteEvents, e => e.Path, out List<DbEvent> ignored, Ignores.FilterMode.RelativePath);
                if (ignored != null && ignored.Count > 0)
                {
                    localReplica.ReplicaChanges.SaveEvents(ignored);
                }
            }
        }

        private void RemoveEventsByPathAndSyncType(IPath pPath, SyncPathType pSyncPathType)
        {
            // An empty relative path means the root, so every event of that sync type is deleted;
            // otherwise only events under the path are deleted.
            if (pPath.Relative == "")
            {
                localReplica.ReplicaChanges.DeleteEventsBySyncType(pSyncPathType);
            }
            else
            {
                localReplica.ReplicaChanges.DeleteEventsRecursiveBySyncType(pPath.Relative, pSyncPathType);
            }
        }

        private Dictionary<String, EventCombo> GetEventsDictionary(IEnumerable<DbEvent> events)
        {
            Dictionary<String, EventCombo> result = new Dictionary<string, EventCombo>();

            foreach (var ev in events)
            {
                ThrowWhenCancelled();
                if (!result.ContainsKey(ev.PathKey))
                {
                    EventCombo newEv = new EventCombo();
                    // An event whose sync type is neither LocalChange nor RemoteChange creates a
                    // combo with both sides null, which RecursiveState later treats as not found.
                    newEv.Local = ev.GetSyncType() == SyncPathType.LocalChange ? ev : null;
                    newEv.Remote = ev.GetSyncType() == SyncPathType.RemoteChange ? ev : null;
                    result.Add(ev.PathKey, newEv);
                }
                else
                {
                    if (ev.GetSyncType() == SyncPathType.LocalChange)
                    {
                        result[ev.PathKey].Local = ev;
                    }
                    if (ev.GetSyncType() == SyncPathType.RemoteChange)
                    {
                        result[ev.PathKey].Remote = ev;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A conflict yields two copies of its event info, one per side, using the conflict's types
        /// and directions. A non-conflict goes only to the side matching its SyncType. For each
        /// path key the first entry wins; later ones are only logged.
        /// </summary>
        private (Dictionary<String, IClientEventInfo> local, Dictionary<String, IClientEventInfo> remote) GetEventsToGreateList(List<ICompareInfo> eventsToCreate)
        {
            Dictionary<string, IClientEventInfo> localEventToCreateDic = new Dictionary<string, IClientEventInfo>();
            Dictionary<string, IClientEventInfo> remoteEventToCreateDic = new Dictionary<string, IClientEventInfo>();

            foreach (var newEv in eventsToCreate)
            {
                ThrowWhenCancelled();
                if (newEv.IsConflict)
                {

                    if (!localEventToCreateDic.ContainsKey(newEv.EventInfo.PathKey))
                    {
                        ClientEventInfo localEvent = new ClientEventInfo(newEv.EventInfo);
                        localEvent.EventType = newEv.ConflictTypes.LocalEventType;
                        localEvent.SyncDirection = newEv.ConflictTypes.LocalSyncDirection;
                        localEvent.SyncType = SyncPathType.LocalChange;
                        localEventToCreateDic.Add(newEv.EventInfo.PathKey, localEvent);
                    }
                    else
                    {
                        log?.Info($"Local recursive changes has multiple keys. this should not be possible: {newEv.EventInfo}");
                    }

                    if (!remoteEventToCreateDic.ContainsKey(newEv.EventInfo.PathKey))
                    {
                        ClientEventInfo remoteEvent = new ClientEventInfo(newEv.EventInfo);
                        remoteEvent.EventType = newEv.ConflictTypes.RemoteEventType;
                        remoteEvent.SyncDirection = newEv.ConflictTypes.RemoteSyncDirection;
                        remoteEvent.SyncType = SyncPathType.RemoteChange;
                        remoteEventToCreateDic.Add(newEv.EventInfo.PathKey, remoteEvent);
                    }
                    else
                    {
                        log?.Info($"Remote recursive changes has multiple keys. this should not be possible: {newEv.EventInfo}");
                    }
                }
                else
                {
                    if (!localEventToCreateDic.ContainsKey(newEv.EventInfo.PathKey))
                    {
                        if(newEv.EventInfo.SyncType == SyncPathType.LocalChange)
                        {
                            localEventToCreateDic.Add(newEv.EventInfo.PathKey, newEv.EventInfo);
                        }
                    }
                    else
                    {
                        log?.Info($"Local recursive changes has multiple keys. this should not be possible: {newEv.EventInfo}");
                    }

                    if (!remoteEventToCreateDic.ContainsKey(newEv.EventInfo.PathKey))
                    {
                        if (newEv.EventInfo.SyncType == SyncPathType.RemoteChange)
                        {
                            remoteEventToCreateDic.Add(newEv.EventInfo.PathKey, newEv.EventInfo);
                        }
                    }
                    else
                    {
                        log?.Info($"Remote recursive changes has multiple keys. this should not be possible: {newEv.EventInfo}");
                    }
                }
            }

            return (local: localEventToCreateDic, remote: remoteEventToCreateDic);
        }

        /// <summary>
        /// Keeps the first event for each path key; any later duplicate is logged and dropped.
        /// </summary>
        private Dictionary<String, DbEvent> GetEventsToIgnoreInCreation(List<DbEvent> eventsToIgnore)
        {
            Dictionary<string, DbEvent> eventsToIgnoreDic = new Dictionary<string, DbEvent>();

            foreach (var tmp in eventsToIgnore)
            {
                ThrowWhenCancelled();
                if (!eventsToIgnoreDic.ContainsKey(tmp.PathKey))
                {
                    eventsToIgnoreDic.Add(tmp.PathKey, tmp);
                }
                else
                {
                    log?.Info($"Recursive changes has multiple keys. this should not be possible: {tmp}");
                }
            }

            return eventsToIgnoreDic;
        }

        /// <summary>
        /// Requests a loading during a large sync
        /// When a loadAsync is running and RequestCachedArchiveLoad is called again, there won't be a new loadAsync call.
        /// </summary>
        /// <returns>return true if loadAsync was called and false if not</returns>
        private bool RequestCachedArchiveLoad()
        {
            if(this.localReplica.Archive != null)
            {
                // LoadAsync is not awaited, so comparison continues while the cache loads; a cache
                // that is already loaded is left untouched.
                ILoadable loadable = this.localReplica.Archive;
                if (!loadable.IsLoaded)
                {
                    syncLog?.Info("Loading archive cache for large sync...");
                    loadable.LoadAsync();
                    return true;
                }
            }
            return false;
        }

        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            // Confirms at once; this class has no work of its own to stop.
            confirmCancel.Confirm();
        }

        public void SetToken(CancellationToken token)
        {
            externalCancellationToken = token;
        }

        /// <summary>
        /// Checks the inherited state first and then the external token. On any exception, if the
        /// inherited status is still None, it starts Cancel so both states agree, then rethrows the
        /// original exception.
        /// </summary>
        public override void ThrowWhenCancelled()
        {
            try
            {
                base.ThrowWhenCancelled();

                var _ = externalCancellationToken;
                externalCancellationToken.ThrowIfCancellationRequested();
            }
            catch(Exception)
            {
                if (base.Status == CanellationState.None)
                {
                    // Cancel runs on a separate task and is not awaited, so the rethrow happens
                    // immediately.
                    Task.Run(() =>
                    {
                    this.Cancel(new CancellationInfo(CALLER, "cancellation token expired"));
                    });
                }
                throw;
            }
        }
    }
}
