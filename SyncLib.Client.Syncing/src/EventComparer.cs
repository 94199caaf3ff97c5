/*
 * Decides, for each relative path, whether a change goes local-to-remote, remote-to-local, or
 * becomes a conflict, by comparing local and remote sync state. The NewPathEntries compare works
 * only on stored events. It drops local copies of remote-change events that a downloaded remote
 * event supersedes, then folds all events into one CompareEvent per PathKey. The
 * RecursivePathEntries compare indexes both node trees by trimmed path key, prunes stored events
 * that no longer apply, and splits nodes into one-sided and two-sided sets. It checks the
 * two-sided nodes for real differences, computing missing file hashes through the replicas, and
 * then lets stored events override that node-based classification. Both compares read the token
 * set by SetToken and change the event lists they are given in place.
 */
using Logging;
using DaldeNor;
using Problems.Sync;
using Sync.Node;
using Sync.Utilities;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IO;

namespace SyncLib.Client.Syncing
{
    using DB = SyncLib.DB;
    /// <summary>
    /// Holds the two replicas and a cancellation token. The token is the only field changed after
    /// construction, and it is read by ThrowWhenCancelled, by Task.Run in CompareAsync and by the
    /// wait on the hash recheck.
    /// </summary>
    public class EventComparer : IEventComparer, ITokenCancelled
    {
        /// <summary>
        /// Static logger shared by all instances. Only HandleConflicts and CreateConflict write to
        /// it; every other message goes to the injected syncLog.
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncEventGatherer));
        /// <summary>
        /// Injected log for compare progress and errors. It may be null, so every use goes through
        /// the null-conditional operator.
        /// </summary>
        private readonly ILog syncLog;
        /// <summary>
        /// Used to delete redundant stored events and to hash local files.
        /// </summary>
        private readonly IClientLocalReplica localReplica;
        /// <summary>
        /// Used only to hash remote files during the conflict recheck.
        /// </summary>
        private readonly IClientRemoteReplica remoteReplica;
        /// <summary>
        /// Starts as CancellationToken.None, which never reports cancellation, so nothing can be
        /// cancelled until SetToken is called.
        /// </summary>
        private CancellationToken cancellationToken = CancellationToken.None;

        /// <summary>
        /// True once the current token is cancelled; always false with the default token.
        /// </summary>
        public bool IsCancelled
        {
            get { return this.cancellationToken.IsCancellationRequested; }
        }

        /// <summary>
        /// Called at the top of loop iterations so a long compare stops between items. The
        /// OperationCanceledException propagates out of Compare.
        /// </summary>
        public void ThrowWhenCancelled()
        {
            if (IsCancelled)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Replaces the token for all later calls. The field is read on every check, so a compare
        /// already running sees the new token at its next check.
        /// </summary>
        public void SetToken(CancellationToken token)
        {
            this.cancellationToken = token;
        }

        /// <summary>
        /// externalLog may be null. The replicas are not checked here and are used without checks
        /// when first needed.
        /// </summary>
        public EventComparer(ILog externalLog, IClientLocalReplica localReplica, IClientRemoteReplica remoteReplica)
        {
            this.syncLog = externalLog;
            this.localReplica = localReplica;
            this.remoteReplica = remoteReplica;
        }

        /// <summary>
        /// Prepares <paramref name="entries"/> for PathSync. Removes outdated remote-to-local events from <see cref="NewPathEntries.LocalEvents"/>
        /// that are superseded by remote events, merges local and remote events and sets conflicts where their directions collide.
        /// </summary>
        public List<ICompareEvent> Compare(NewPathEntries entries)
        {
            // These are the lists held by entries, so the removal below changes
            // entries.LocalEvents itself.
            var localEvents = entries.LocalEvents;
            var remoteEvents = entries.RemoteEvents;

            syncLog?.Info($"Start comparing new path entries...");

            // Must run before merging. It removes stored remote-change events for paths that also
            // have a downloaded remote event, so the downloaded event is the one that reaches
            // CompareEvents.
            RemoveOldRemoteEvemts(remoteEvents, localEvents);

            // Local events are added first, so for a PathKey present on both sides the local event
            // becomes the base CompareEvent and the remote event is prioritized against it.
            var events = new List<DB.Models.Event>();
            events.AddRange(localEvents);
            events.AddRange(remoteEvents);

            syncLog?.Info($"Find conflicts in new path entries...");
            var convertedEvents = CompareEvents(events);

            syncLog?.Info($"Finished comparing new path entries");
            return convertedEvents;
        }

        /// <summary>
        /// Runs the recursive compare with forceHasRecursiveEvent set to false.
        /// </summary>
        public List<ICompareInfo> Compare(RecursivePathEntries entries) => Compare(entries, false);

        /// <summary>
        /// Compares the local and remote nodes of <paramref name="entries"/>.
        /// Removes redundant existing events, moves remote-to-local events stored locally to the remote events,
        /// determines nodes that exist only on one side and conflicting nodes present on both sides,
        /// and applies the existing local and remote events to the resulting compare infos.
        /// </summary>
        public List<ICompareInfo> Compare(RecursivePathEntries entries, bool forceHasRecursiveEvent)
        {
            syncLog?.Info($"Start comparing recursive path entries...");

            // The stored local list may still contain remote-change events; they are moved to the
            // remote list below.
            var existingLocalEvents = entries.LocalEvents;
            var existingRemoteEvents = entries.RemoteEvents;

            var localNodes = entries.LocalNodes;
            var remoteNodes = entries.RemoteNodes;

            // Throws DuplicateNodesException if two nodes on one side trim to the same key, which
            // ends the compare before any event is touched.
            var localNodesDict = ConvertToDictionaryByPathKey(localNodes, PathOrigin.Local);
            var remoteNodesDict = ConvertToDictionaryByPathKey(remoteNodes, PathOrigin.Remote);

            // Runs before the event lists are rearranged, so remote-change events still held in
            // the local list are also checked against the nodes. Any that are redundant are
            // deleted from the replica.
            RemoveRedundantArchiveEvents(existingLocalEvents, localNodesDict, remoteNodesDict);

            // After this step the local list holds no remote-change events. The event dictionaries
            // built later rely on that to tell local events from remote ones.
            AddRemoteEventsToTheCorrectLists(existingLocalEvents, existingRemoteEvents);

            syncLog?.Info($"Finding duplicates for conflict comparison...");

            // Paths that exist on both sides; only these are examined for content differences.
            var duplicateNodesDict = FindDuplicateNodesByPathKey(localNodesDict, remoteNodesDict);

            // Nodes whose key appears on one side only. For example, local a.txt and b.txt with
            // remote b.txt give a local-only a.txt and a duplicate b.txt.
            var localOnlyNodes = localNodesDict.Where(kvp => !duplicateNodesDict.ContainsKey(kvp.Key))
                                               .Select(kvp => kvp.Value).ToList();
            var remoteOnlyNodes = remoteNodesDict.Where(kvp => !duplicateNodesDict.ContainsKey(kvp.Key))
                                                 .Select(kvp => kvp.Value).ToList();

            syncLog?.Info($"Determining conflicting nodes...");

            // Returns compare infos only for two-sided paths whose contents truly differ. Equal
            // two-sided paths produce no info and are absent from the result.
            var duplicateConflictInfos = HandleConflicts(localNodesDict, remoteNodesDict, duplicateNodesDict);

            syncLog?.Info($"Converting recursive path entries to compare info...");

            // One-sided nodes become New events with Conflict direction, tagged with the side they
            // came from.
            var localInfo = GetCompareInfoFromNodes(localOnlyNodes, SyncPathType.LocalChange);
            var remoteInfo = GetCompareInfoFromNodes(remoteOnlyNodes, SyncPathType.RemoteChange);

            syncLog?.Info("Prioritize existing events");
            // Stored events can move infos between the three lists, or turn them into or out of
            // conflicts, so this step must run after all three lists exist.
            ApplyExistingEventsToCompareInfo(localInfo,
                                             remoteInfo,
                                             duplicateConflictInfos,
                                             existingLocalEvents,
                                             existingRemoteEvents);

            syncLog?.Info($"Finished comparing recursive path entries");
            // The result lists local infos first, then remote, then conflicts.
            return localInfo.Concat(remoteInfo).Concat(duplicateConflictInfos).ToList();
        }

        private Dictionary<string, IO.INodeInfo> FindDuplicateNodesByPathKey(Dictionary<string, IO.INodeInfo> pLocalNodesDict, Dictionary<string, IO.INodeInfo> pRemoteNodesDict)
        {
            // Iterates the smaller dictionary and probes the larger one, so the values come from
            // whichever side has fewer nodes, and from local on a tie. For example, with 3 local
            // and 5 remote nodes the values are local nodes. HandleConflicts records these values,
            // so a conflict's path and type come from that side.
            return (pLocalNodesDict.Count <= pRemoteNodesDict.Count) ?
                        pLocalNodesDict.Where(localNodeKv => pRemoteNodesDict.ContainsKey(localNodeKv.Key))
                                       .ToDictionary(l => l.Key, l => l.Value) :
                        pRemoteNodesDict.Where(remoteNodeKv => pLocalNodesDict.ContainsKey(remoteNodeKv.Key))
                                        .ToDictionary(r => r.Key, r => r.Value);
        }

        private Dictionary<string, IO.INodeInfo> ConvertToDictionaryByPathKey(List<IO.INodeInfo> pNodes, PathOrigin pPathOrigin)
        {
            try
            {
                // Keys are trimmed with RelativePathCompare.Trim, so two paths that differ only in
                // what Trim removes collide, and ToDictionary raises ArgumentException.
                return pNodes.ToDictionary(x => RelativePathCompare.Trim(x.Path.Key), x => x);
            }
            catch (ArgumentException e)
            {
                syncLog?.Error($"Exception when converting [{pPathOrigin}] nodes to dictionary: {e.Message}");

                //Workaround to find out the duplicate key
                var stringList = pNodes.Select(x => RelativePathCompare.Trim(x.Path.Key)).ToList();
                // The trimmed keys are recomputed only to log which ones repeat; the exception is
                // then rethrown as DuplicateNodesException.
                var duplicateStrings = stringList.GroupBy(p => p)
                                                 .Where(g => g.Count() > 1)
                                                 .Select(y => y.Key)
                                                 .ToList();

                syncLog?.Info("Duplicate PathKeys are: " + string.Join(", ", duplicateStrings));
                // The ArgumentException itself is not passed on; only the origin identifies the
                // failing side.
                throw new DuplicateNodesException(pPathOrigin, "");
            }
        }

        /// <summary>
        /// Removes the <see cref="SyncPathType.RemoteChange"/> events from <paramref name="localEvents"/>
        /// and adds those to <paramref name="remoteEvents"/> for which no event with the same <see cref="Event.PathKey"/>
        /// exists in <paramref name="remoteEvents"/>
        /// </summary>
        private void AddRemoteEventsToTheCorrectLists(List<DB.Models.Event> localEvents, List<DB.Models.Event> remoteEvents)
        {
            var remoteLocalEvents = new List<DB.Models.Event>();
            var remoteOldLocalEvents = new List<DB.Models.Event>();

            // Selection and removal use the same GetSyncType test, so they cover exactly the same
            // events.
            remoteLocalEvents = localEvents.Where(e => e.GetSyncType() == SyncPathType.RemoteChange).ToList();
            localEvents.RemoveAll(e => e.GetSyncType() == SyncPathType.RemoteChange);

            foreach (var remoteLocalEvent in remoteLocalEvents)
            {
                ThrowWhenCancelled();

                // Uses an exact, untrimmed PathKey match. A stored remote-change event whose path
                // already has a downloaded remote event is dropped from both lists, but not from
                // the replica. For example, stored events for x and y with a downloaded event for
                // x append only y to remoteEvents.
                var localEvent = remoteEvents.FirstOrDefault(re => re.PathKey == remoteLocalEvent.PathKey);
                if (localEvent == null)
                {
                    remoteOldLocalEvents.Add(remoteLocalEvent);
                }
            }

            // The moved events are appended after the downloaded remote events.
            remoteEvents.AddRange(remoteOldLocalEvents);
        }

        private Dictionary<string, DB.Models.Event> ConvertToDictionaryByPathKey(List<DB.Models.Event> pEvents)
        {
            // Groups by trimmed key and keeps the last event of each group, so duplicates never
            // throw. With two events for one path, the one later in the list wins.
            return pEvents.GroupBy(e => RelativePathCompare.Trim(e.PathKey))
                          .ToDictionary(k => k.Key, v => v.Last());
        }


        /// <summary>
        /// Iterates over existing local events (UNSYNCED from the previous sync) and checks them against the full set of nodes (both local and remote)
        /// in order to detect events that are no longer valid:
        ///     1) Delete events whose node no longer exists on the side the event is synced to.
        ///     2) Other events whose local and remote nodes both exist and are already equal.
        /// Redundant events are removed from the local replica and from <paramref name="existingEvents"/>.
        /// </summary>
        /// <param name="existingEvents">Events that are fetched from client DB</param>
        private void RemoveRedundantArchiveEvents(List<DB.Models.Event> existingEvents, Dictionary<string, IO.INodeInfo> localNodes, Dictionary<string,IO.INodeInfo> remoteNodes)
        {
            try
            {
                syncLog?.Info("Verifying existing archive events relevance - removing redundant events...");

                // Events are collected first and removed afterwards, because removing from
                // existingEvents inside the foreach would invalidate its enumerator.
                var redundantEvents = new List<DB.Models.Event>();
                foreach (var eventToCheck in existingEvents)
                {
                    if (CheckIfRedundantEvent(eventToCheck, localNodes, remoteNodes))
                    {
                        redundantEvents.Add(eventToCheck);
                    }
                }

                if (redundantEvents.Any())
                {
                    // Deletes the events from the stored replica events before dropping them from
                    // the in-memory list.
                    localReplica.ReplicaEvents.RemoveRange(redundantEvents);

                    redundantEvents.ForEach(e => existingEvents.Remove(e));
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and not rethrown, so the compare goes on with whatever
                // events remain in the list.
                syncLog?.Error("An error occurred while checking/removing redundant existing events during FullSync comparison. These events will remain and will be handled by the next PathSync. Error: " + e.Message + " -- " + e.StackTrace);
            }
        }

        private static bool CheckIfRedundantEvent(DB.Models.Event eventToCheck, Dictionary<string, IO.INodeInfo> localNodes, Dictionary<string, IO.INodeInfo> remoteNodes)
        {
            // A delete is redundant when its target side already lacks the node. LocalChange
            // checks the remote side; every other sync type checks the local side. For example, a
            // LocalChange delete of p with no remote p is dropped.
            if (eventToCheck.GetEventType() == EventType.Deleted)
            {
                return eventToCheck.GetSyncType() == SyncPathType.LocalChange ?
                            !remoteNodes.ContainsKey(eventToCheck.PathKey) :
                            !localNodes.ContainsKey(eventToCheck.PathKey);
            }

            // Create and Move
            var localNodeFound = localNodes.TryGetValue(eventToCheck.PathKey, out var localNode);
            // Other events are redundant only if both nodes exist and compare equal. A missing
            // node on either side keeps the event.
            var remoteNodeFound = remoteNodes.TryGetValue(eventToCheck.PathKey, out var remoteNode);
            if (!localNodeFound || !remoteNodeFound)
            {
                return false;
            }

            return FullSyncNodeCompare(localNode, remoteNode);
        }

        /// <summary>
        /// Prioritize unhandled local and remote events and put them within
        /// remote, local, conflicts collections accordingly.
        /// </summary>
        /// <param name="localInfo">Recursive events derived from local node comparison.</param>
        /// <param name="remoteInfo">Recursive events derived from remote node comparison.</param>
        /// <param name="conflictsInfo">Recursive events that are considered FullSyncConflicts.</param>
        /// <param name="localEvents">Relative path based events.</param>
        /// <param name="remoteEvents">Events downloaded from the server (prepared for comparison)</param>
        private void ApplyExistingEventsToCompareInfo(List<ICompareInfo> localInfo,
                                                      List<ICompareInfo> remoteInfo,
                                                      List<ICompareInfo> conflictsInfo,
                                                      List<DB.Models.Event> localEvents,
                                                      List<DB.Models.Event> remoteEvents)
        {
            // removeLocalConflicts collects infos that become conflicts and is reused for both
            // loops. toRemoteInfos and toLocalInfos collect infos to move between lists once both
            // loops have run.
            var removeLocalConflicts = new List<ICompareInfo>();
            var toRemoteInfos = new List<ICompareInfo>();
            var toLocalInfos = new List<ICompareInfo>();

            // Keyed by trimmed path, so several events for one path collapse to the last one.
            var localEventsDictionary = ConvertToDictionaryByPathKey(localEvents);
            var remoteEventsDictionary = ConvertToDictionaryByPathKey(remoteEvents);

            foreach (var toProcess in localInfo)
            {
                // In this loop rEvent holds the event from the local dictionary and lEvent the one
                // from the remote dictionary. EventConflict therefore still receives (local,
                // remote), as in the remote loop below.
                var localEvent = localEventsDictionary.TryGetValue(toProcess.EventInfo.PathKey, out var rEvent);
                var remoteEvent = remoteEventsDictionary.TryGetValue(toProcess.EventInfo.PathKey, out var lEvent);

                // conflict
                if (localEvent && remoteEvent)
                {
                    // A path with events on both sides becomes an event conflict, whatever the
                    // node state.
                    toProcess.SetConflict(new EventConflict(rEvent, lEvent));
                    removeLocalConflicts.Add(toProcess);
                    continue;
                }

                // local event
                if (localEvent)
                {
                    // Only the event type changes; the info stays a local change.
                    toProcess.EventInfo.EventType = rEvent.GetEventType();
                    continue;
                }

                // remote event
                if (remoteEvent)
                {
                    // A remote event on a local-only node supplies direction, sync type and event
                    // type. The info is moved to remoteInfo after both loops.
                    toProcess.EventInfo.SyncDirection = lEvent.GetSyncDirection();
                    toProcess.EventInfo.SyncType = lEvent.GetSyncType();
                    toProcess.EventInfo.EventType = lEvent.GetEventType();
                    toLocalInfos.Add(toProcess);
                }
            }

            // Conflicts are moved before the remote loop so that removeLocalConflicts can be
            // cleared and reused. If a path is already in conflictsInfo, the existing entry is
            // kept and this info is only dropped from localInfo.
            foreach (var toConflict in removeLocalConflicts)
            {
                if (!conflictsInfo.Any(c => c.EventInfo.PathKey == toConflict.EventInfo.PathKey))
                {
                    conflictsInfo.Add(toConflict);
                }

                localInfo.Remove(toConflict);
            }

            removeLocalConflicts.Clear();

            // Mirror of the local loop: a local event on a remote-only node sends it to localInfo.
            foreach (var toProcess in remoteInfo)
            {
                var localEvent = localEventsDictionary.TryGetValue(toProcess.EventInfo.PathKey, out var lEvent);
                var remoteEvent = remoteEventsDictionary.TryGetValue(toProcess.EventInfo.PathKey, out var rEvent);

                // conflict
                if (localEvent && remoteEvent)
                {
                    toProcess.SetConflict(new EventConflict(lEvent, rEvent));
                    removeLocalConflicts.Add(toProcess);
                    continue;
                }

                // remote event
                if (remoteEvent)
                {
                    toProcess.EventInfo.EventType = rEvent.GetEventType();
                    continue;
                }

                // local event
                if (localEvent)
                {
                    toProcess.EventInfo.SyncDirection = lEvent.GetSyncDirection();
                    toProcess.EventInfo.SyncType = lEvent.GetSyncType();
                    toProcess.EventInfo.EventType = lEvent.GetEventType();
                    toRemoteInfos.Add(toProcess);
                }
            }

            // Moves happen only now, after both loops, so an info moved out of one list is not
            // examined again by the other loop's rules.
            foreach (var local in toLocalInfos)
            {
                localInfo.Remove(local);
                remoteInfo.Add(local);
            }

            foreach (var remote in toRemoteInfos)
            {
                remoteInfo.Remove(remote);
                localInfo.Add(remote);
            }

            // Remote-loop conflicts are handled the same way as local-loop conflicts above.
            foreach (var toConflict in removeLocalConflicts)
            {
                if (!conflictsInfo.Any(c => c.EventInfo.PathKey == toConflict.EventInfo.PathKey))
                {
                    conflictsInfo.Add(toConflict);
                }

                remoteInfo.Remove(toConflict);
            }

            // update conflicts
            var localConflicts = new List<ICompareInfo>();
            var remoteConflicts = new List<ICompareInfo>();

            // Re-evaluates every conflict, both node conflicts from HandleConflicts and event
            // conflicts added above. A conflict with no stored event on either side is left as it
            // is.
            foreach (var conflictInfo in conflictsInfo)
            {
                var localEvent = localEventsDictionary.TryGetValue(conflictInfo.EventInfo.PathKey, out var lEvent);
                var remoteEvent = remoteEventsDictionary.TryGetValue(conflictInfo.EventInfo.PathKey, out var rEvent);

                // conflict
                if (localEvent && remoteEvent)
                {
                    // Events on both sides replace whatever conflict the info held, including a
                    // node conflict from CreateConflict.
                    conflictInfo.SetConflict(new EventConflict(lEvent, rEvent));
                    continue;
                }

                // remote event
                if (remoteEvent)
                {
                    // A single remote event settles the conflict in its favour. The conflict is
                    // cleared, the info takes the event's type and sync type, and it then joins
                    // remoteInfo.
                    conflictInfo.ResolveConflict();
                    conflictInfo.EventInfo.EventType = rEvent.GetEventType();
                    conflictInfo.EventInfo.SyncType = rEvent.GetSyncType();
                    remoteConflicts.Add(conflictInfo);
                    continue;
                }

                // local event
                if (localEvent)
                {
                    conflictInfo.ResolveConflict();
                    conflictInfo.EventInfo.EventType = lEvent.GetEventType();
                    conflictInfo.EventInfo.SyncType = lEvent.GetSyncType();
                    localConflicts.Add(conflictInfo);
                }
            }

            // Removal from conflictsInfo happens in separate loops because conflictsInfo was being
            // enumerated above. If the target list already has an info with the same key, this
            // info is dropped entirely instead of being added twice.
            foreach (var toLocal in localConflicts)
            {
                conflictsInfo.Remove(toLocal);

                if (!localInfo.Any(l => l.EventInfo.PathKey == toLocal.EventInfo.PathKey))
                {
                    localInfo.Add(toLocal);
                }
            }

            foreach (var toRemote in remoteConflicts)
            {
                conflictsInfo.Remove(toRemote);

                if (!remoteInfo.Any(r => r.EventInfo.PathKey == toRemote.EventInfo.PathKey))
                {
                    remoteInfo.Add(toRemote);
                }
            }
        }

        public async Task<List<ICompareEvent>> CompareAsync(NewPathEntries entries)
        {
            // Runs the synchronous Compare on the thread pool. The token only keeps the task from
            // starting if it is already cancelled; after that, cancellation is seen through
            // ThrowWhenCancelled inside Compare.
            return await Task.Run(() => Compare(entries), cancellationToken);
        }

        public async Task<List<ICompareInfo>> CompareAsync(RecursivePathEntries entries)
        {
            // Uses the two-argument overload with forceHasRecursiveEvent set to false.
            return await Task.Run(() => Compare(entries), cancellationToken);
        }

        /// <summary>
        /// Handles the conflicting nodes and resolves them as possible.
        /// </summary>
        /// <returns> List of CompareInfo</returns>
        private List<ICompareInfo> HandleConflicts(Dictionary<string, IO.INodeInfo> pLocalNodesDict, Dictionary<string, IO.INodeInfo> pRemoteNodesDict,
                                                   IEnumerable<KeyValuePair<string, IO.INodeInfo>> pConflictingNodes)
        {
            // certainConflicts receives nodes known to differ. The two hash lists receive file
            // nodes whose difference can only be decided once a missing hash is computed.
            var certainConflicts = new List<IO.INodeInfo>();
            var needsLocalHashCalculation = new List<IFileNode>();
            var needsRemoteHashCalculation = new List<IFileNode>();

            foreach (var conflictingNodeKvp in pConflictingNodes)
            {
                ThrowWhenCancelled();

                // Keys come from FindDuplicateNodesByPathKey, so both indexers find an entry.
                var localConflictNode = pLocalNodesDict[conflictingNodeKvp.Key];
                var remoteConflictNode = pRemoteNodesDict[conflictingNodeKvp.Key];
                // A null node on any side is logged and skipped, so that path yields no conflict.
                if (localConflictNode != null && remoteConflictNode != null && conflictingNodeKvp.Value != null)
                {
                    // The boolean result is not needed here; the lists carry the outcome.
                    DetermineConflict(localConflictNode, remoteConflictNode, 
                                      conflictingNodeKvp.Value, 
                                      needsLocalHashCalculation, 
                                      needsRemoteHashCalculation, 
                                      certainConflicts);
                }
                else
                {
                    log?.Error("Null ref when determining conflicts for [" + conflictingNodeKvp.Key + "]");
                }
            }

            // Blocks until hashing and rechecking finish. Wait with the token throws
            // OperationCanceledException if the token is cancelled while waiting. Failures inside
            // the recheck are caught there and turned into conflicts, so they do not surface here.
            RecheckFileNodeConflicts(pLocalNodesDict, 
                                     pRemoteNodesDict, 
                                     needsLocalHashCalculation, 
                                     needsRemoteHashCalculation, 
                                     certainConflicts).Wait(cancellationToken);
            var conflictInfos = new List<ICompareInfo>();
            // Each certain conflict, from either stage, becomes one conflict compare info.
            foreach (var certainConflict in certainConflicts)
            {
                conflictInfos.Add(CreateConflict(certainConflict));
            }
            return conflictInfos;
        }

        /// <summary>
        /// Determines conflicts between two FileNode/DirectoryNode depending on the type.
        /// </summary>
        /// <returns>True, if the path is going to be conflict certainly</returns>
        private bool DetermineConflict(IO.INodeInfo localConflictNode, IO.INodeInfo remoteConflictNode, IO.INodeInfo conflictNode, 
                                       List<IFileNode> needsLocalHashCalculation, List<IFileNode> needsRemoteHashCalculation, 
                                       List<IO.INodeInfo> certainConflicts)
        {
            // The branch follows the recorded node's type, which comes from the smaller side. If
            // the other side's node is of a different kind, the casts below fail and the method
            // returns false without recording anything.
            switch (conflictNode.Type)
            {
                case IO.NodeType.Directory:
                    {
                        if (localConflictNode is DirectoryNode localDirConflict &&
                            remoteConflictNode is DirectoryNode remoteDirConflict)
                        {
                            // Directories are judged only by DirectoryNode.Equals; they have no
                            // hash stage.
                            if (!localDirConflict.Equals(remoteDirConflict))
                            {
                                certainConflicts.Add(conflictNode);
                                return true;
                            }
                        }
                        return false;
                    }

                default:
                    {
                        if (localConflictNode is Sync.Node.FileNode localFileConflict &&
                            remoteConflictNode is Sync.Node.FileNode remoteFileConflict)
                        {
                            // When the nodes differ and both hashes are present, the difference is
                            // certain. Otherwise each side without a hash is queued: for example,
                            // a hashed local node and an unhashed remote node queue only the
                            // remote node, and the recheck decides later.
                            if (!FullSyncFileNodeCompare(localFileConflict, remoteFileConflict))
                            {
                                var localHash = !string.IsNullOrWhiteSpace(localFileConflict.Hash);
                                var remoteHash = !string.IsNullOrWhiteSpace(remoteFileConflict.Hash);

                                if (localHash && remoteHash)
                                {
                                    certainConflicts.Add(conflictNode);
                                    return true;
                                }

                                if (!localHash)
                                {
                                    needsLocalHashCalculation.Add(localFileConflict);
                                }

                                if (!remoteHash)
                                {
                                    needsRemoteHashCalculation.Add(remoteFileConflict);
                                }
                            }

                            return false;
                        }
                        // A pair that is not two FileNodes is not treated as a conflict.
                        return false;
                    }
            }
        }

        private static bool FullSyncFileNodeCompare(FileNode a, FileNode b)
        {
            // Checks run from Equals to Size to hash, and the first mismatch returns false.
            if (!a.Equals(b))
            {
                return false;
            }

            if (a.Size != b.Size)
            {
                return false;
            }

            // Hashes are compared only when both are present, after trimming, so "ab " and "ab"
            // match. An empty hash on either side skips this check, leaving Equals and Size to
            // decide.
            if (!string.IsNullOrWhiteSpace(a.Hash) 
                && !string.IsNullOrWhiteSpace(b.Hash)
                && a.Hash.Trim() != b.Hash.Trim())
            {
                return false;
            }

            return true;
        }

        private static bool FullSyncNodeCompare(IO.INodeInfo localNode, IO.INodeInfo remoteNode)
        {

            // The kind is read from the local node. A directory on one side and a file on the
            // other fails a cast and ends at false.
            if (localNode.Type == IO.NodeType.Directory)
            {
                if (localNode is DirectoryNode localDir &&
                    remoteNode is DirectoryNode remoteDir)
                {
                    return localDir.Equals(remoteDir);
                }
            }
            else
            {
                if (localNode is FileNode localFile &&
                    remoteNode is FileNode remoteFile)
                {
                    return FullSyncFileNodeCompare(localFile, remoteFile);
                }
            }

            // Also reached for mismatched kinds, so such pairs never count as equal.
            return false;
        }

        private ICompareInfo CreateConflict(IO.INodeInfo conflictNode)
        {
            // EventType is set both by the constructor and by the initializer. PathKey is the
            // node's untrimmed Path.Key, and SyncType is fixed at LocalChange.
            var clientEventInfo = new ClientEventInfo(conflictNode.Path, EventType.Modified, conflictNode.Type)
            {
                Path = conflictNode.Path.Relative,
                EventType = EventType.Modified,
                SyncDirection = SyncDirection.Conflict,
                SyncType = SyncPathType.LocalChange,
                HighPriority = false,
                PathKey = conflictNode.Path.Key
            };

            // Directories register a Recursive–Recursive conflict; files register a
            // Modified–Modified one.
            var eventType = conflictNode.Type == IO.NodeType.Directory ? EventType.Recursive : EventType.Modified;
            log?.Info($@"Conflict detected during FullSync comparison on path [{clientEventInfo.Path}]. Registering {eventType} - {eventType} conflict as a result.");

            return new CompareInfo(clientEventInfo, new EventConflict(eventType, eventType), true);
        }

        /// <summary>
        /// Calculates the missing hashes of possibly conflicting file nodes and rechecks them, collecting the certain conflicts.
        /// If the recheck fails, all these file nodes are registered as conflicts.
        /// </summary>
        /// <param name="needsLocalHashCalculation"></param>
        /// <param name="needsRemoteHashCalculation"></param>
        /// <param name="certainConflicts"></param>
        private async Task RecheckFileNodeConflicts(Dictionary<string, IO.INodeInfo> pLocalNodesDict, 
                                                   Dictionary<string, IO.INodeInfo> pRemoteNodesDict,
                                                   List<IFileNode> needsLocalHashCalculation, List<IFileNode> needsRemoteHashCalculation,
                                                   List<IO.INodeInfo> certainConflicts)
        {
            try
            {
                // Both lists start empty so the key union below still works when only one side
                // needed hashing.
                var newlyHashedLocalNodes = new List<IO.IFileNode>();
                var newlyHashedRemoteNodes = new List<IO.IFileNode>();

                if (needsLocalHashCalculation.Any())
                {
                    // The returned nodes, now hashed, replace the entries in the dictionaries that
                    // Compare built, so later lookups see the hashed nodes.
                    newlyHashedLocalNodes = await localReplica.CalculateFileHash(needsLocalHashCalculation.Select(l => l.Path).ToList());
                    foreach (var nodeInfo in newlyHashedLocalNodes)
                    {
                        pLocalNodesDict[nodeInfo.Path.Key] = nodeInfo;
                    }
                }
                if (needsRemoteHashCalculation.Any())
                {
                    newlyHashedRemoteNodes = await remoteReplica.CalculateFileHash(needsRemoteHashCalculation.Select(r => r.Path).ToList());
                    foreach (var nodeInfo in newlyHashedRemoteNodes)
                    {
                        pRemoteNodesDict[nodeInfo.Path.Key] = nodeInfo;
                    }
                }

                var localKeys = newlyHashedLocalNodes.Select(n => n.Path.Key);
                var remoteKeys = newlyHashedRemoteNodes.Select(n => n.Path.Key);

                // Only keys returned by the replicas are rechecked. A key hashed on one side is
                // compared against the other side's current dictionary entry.
                foreach (var pathKey in localKeys.Union(remoteKeys))
                {
                    // The as casts yield null for entries that are not file nodes.
                    // RecheckFileNodeConflict then throws on the null, and control lands in the
                    // catch below.
                    RecheckFileNodeConflict(pLocalNodesDict[pathKey] as IFileNode, pRemoteNodesDict[pathKey] as IFileNode, certainConflicts);
                }
                return;

            }
            catch (Exception e) //don't break
            {
                // On any failure, every queued node is registered as a certain conflict. Nodes are
                // deduplicated by key, keeping the local node when both sides were queued.
                var recalculatedFiles = needsLocalHashCalculation.Concat(needsRemoteHashCalculation).GroupBy(n => n.Path.Key).Select(g => g.First());
                certainConflicts.AddRange(recalculatedFiles);

                syncLog?.Error($"Failed rechecking [{recalculatedFiles.Count()}] possible FileNode conflicts by calculating Hash. " +
                               "Registering them as conflicts for certainty.", e);
            }
        }

        private void RecheckFileNodeConflict(IFileNode localFileNode, IFileNode remoteFileNode, List<IO.INodeInfo> certainConflicts)
        {
            // reset hash (don't need it anymore)
            var nodesAreTheSame = localFileNode.Equals(remoteFileNode);

            // Equality is taken before the hashes are cleared, so clearing them cannot change the
            // result.
            localFileNode.Hash = string.Empty;
            remoteFileNode.Hash = string.Empty;

            if (!nodesAreTheSame)
            {
                // Only the local node is recorded, so the conflict path comes from the local side.
                certainConflicts.Add(localFileNode);
            }
        }

        private (IO.INodeInfo localInfo, IO.INodeInfo remoteInfo) FindNodesByKeyInDicts(string pKey, Dictionary<string, IO.INodeInfo> pLocalNodesDict, Dictionary<string, IO.INodeInfo> pRemoteNodesDict)
        {
            // A key missing from a dictionary leaves that element of the tuple null.
            pLocalNodesDict.TryGetValue(pKey, out var localNode);
            pRemoteNodesDict.TryGetValue(pKey, out var remoteNode);

            return (localNode, remoteNode);
        }

        private void RemoveOldRemoteEvemts(List<DB.Models.Event> remoteEvents, List<DB.Models.Event> localEvents)
        {
            // Only non-conflict remote-change events stored locally can be superseded; a stored
            // Conflict event is never removed here.
            var localPathKeys = localEvents.Where(e => e.GetSyncType() == SyncPathType.RemoteChange 
                                                          && e.GetEventType() != EventType.Conflict)
                                           .Select(e => e.PathKey)
                                           .ToList();

            foreach (var remoteEvent in remoteEvents)
            {
                ThrowWhenCancelled();

                // A null or empty key counts as no match, so such events are never removed. For
                // example, a stored remote-change event for p plus a downloaded event for p
                // removes the stored one, leaving only the downloaded event.
                var keyTodelete = localPathKeys.FirstOrDefault(e => e == remoteEvent.PathKey);
                if (!string.IsNullOrEmpty(keyTodelete))
                {
                    localEvents.RemoveAll(e => 
                        e.PathKey == keyTodelete 
                        && e.GetSyncType() == SyncPathType.RemoteChange 
                        && e.GetEventType() != EventType.Conflict);
                }
            }
        }

        private void UpdateSyncTypes(List<DB.Models.Event> events)
        {
            foreach (var @event in events)
            {
                ThrowWhenCancelled();

                // A Conflict direction leaves the sync type unchanged.
                if(@event.GetSyncDirection() == SyncDirection.RemoteToLocal)
                {
                    @event.SetSyncType(SyncPathType.RemoteChange);
                }
                else if(@event.GetSyncDirection() == SyncDirection.LocalToRemote)
                {
                    @event.SetSyncType(SyncPathType.LocalChange);
                }
            }
        }

        private List<ICompareEvent> CompareEvents(List<DB.Models.Event> events)
        {
            // Keyed by the exact, untrimmed PathKey, unlike the trimmed dictionaries of the
            // recursive compare.
            var compareEvents = new Dictionary<string, ICompareEvent>();

            foreach (var @event in events)
            {
                ThrowWhenCancelled();
                // Input order matters: the first event for a key is the base, and later ones can
                // only adjust it.
                CreateOrUpdateCompareEvent(@event, ref compareEvents);
            }

            return compareEvents.Select(e => e.Value).ToList();
        }

        private void CreateOrUpdateCompareEvent(DB.Models.Event @event, ref Dictionary<string, ICompareEvent> compareEvents)
        {
            ICompareEvent existingCompareEvent = null;

            if (compareEvents.ContainsKey(@event.PathKey))
            {
                existingCompareEvent = compareEvents[@event.PathKey];
            }

            // A later event never creates a second entry; it can only change the existing one.
            if (existingCompareEvent != null)
            {
                PrioritizeConflictEventDirectionBased(existingCompareEvent, @event);
                return;
            }

            ICompareEvent compareEvent = new CompareEvent(@event);

            // Unidirectional events are forced. A Conflict-direction event starts unforced and may
            // be forced later by PrioritizeConflictEventDirectionBased.
            if (@event.GetSyncDirection() != SyncDirection.Conflict)
            {
                compareEvent.Force = true;
            }

            compareEvents.Add(@event.PathKey, compareEvent);
        }

        private List<ICompareInfo> GetCompareInfoFromNodes(List<IO.INodeInfo> nodes, SyncPathType pType)
        {
            var compareInfos = new List<ICompareInfo>();

            foreach (var node in nodes)
            {
                // The EventType given to the constructor as Modified is overwritten to New by the
                // initializer.
                var retCompareEvent = new ClientEventInfo(node.Path, EventType.Modified, node.Type)
                {
                    EventType = EventType.New,
                    SyncDirection = SyncDirection.Conflict,
                    SyncType = pType,
                    HighPriority = false
                };

                compareInfos.Add(new CompareInfo(retCompareEvent));
            }

            return compareInfos;
        }

        private List<ICompareEvent> GetCompareEventsFromEvents(List<DB.Models.Event> events, SyncPathType pType)
        {
            var list = new List<ICompareEvent>();

            foreach (var @event in events)
            {
                // Each event is wrapped as it is, with no forcing or conflict handling.
                list.Add(new CompareEvent(@event));
            }

            return list;
        }

        private void PrioritizeConflictEventDirectionBased(ICompareEvent compareEvent, DB.Models.Event @event)
        {
            // Events with the same sync type leave the existing one untouched, so the later event
            // is ignored.
            if (compareEvent.Event.GetSyncType() != @event.GetSyncType())
            {
                //prioritize event direction
                if (compareEvent.Event.GetSyncDirection() == SyncDirection.Conflict)
                {
                    // A unidirectional newcomer overrides a Conflict-direction base. For example,
                    // a LocalChange/Conflict base and a new RemoteChange/RemoteToLocal event turn
                    // the base into RemoteChange/RemoteToLocal and force it.
                    if (@event.GetSyncDirection() != SyncDirection.Conflict)
                    {
                        compareEvent.Event.SetSyncType(@event.GetSyncType());
                        compareEvent.Event.SetSyncDirection(@event.GetSyncDirection());
                        compareEvent.Force = true;
                        return;
                    }

                    //creates a conflict if both events are conflicts
                    if (compareEvent.Event.GetSyncType() == SyncPathType.LocalChange)
                    {
                        // The LocalChange-typed base is passed first; when the base is not
                        // LocalChange, the new event goes first.
                        compareEvent.SetConflict(compareEvent.Event, @event);
                    }
                    else
                    {
                        compareEvent.SetConflict(@event, compareEvent.Event);
                    }
                }
                else
                {
                    // A Conflict-direction newcomer against a unidirectional base changes nothing.
                    if (@event.GetSyncDirection() != SyncDirection.Conflict)
                    {
                        //creates a conflict if both events are unidirectional(nothing happens if both are Conflict)
                        if (compareEvent.Event.GetSyncType() == SyncPathType.LocalChange)
                        {
                            // Same argument order as above: a RemoteChange base and a new
                            // LocalChange event lead to SetConflict(new, base).
                            compareEvent.SetConflict(compareEvent.Event, @event);
                        }
                        else
                        {
                            compareEvent.SetConflict(@event, compareEvent.Event);
                        }
                    }
                }
            }
        }
    }
}
