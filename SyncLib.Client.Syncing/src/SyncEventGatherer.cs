/*
 * Collects the pending changes for a sync run from the local replica and, when present, the remote
 * one. The recursive variant also walks both node trees level by level; the new-events variant
 * instead moves recursive directory events out of the local list into a path-keyed map. Each
 * fetched event is normalised, given default values for empty fields and passed through the local
 * replica's ignore filter. Cancellation is checked against the tokens of both replicas and any
 * added through SetToken.
 */
using IO.Path;
using Logging;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IO;
using Messaging;
using Messaging.Enum;
using Sync.Replica;
using Events = SyncLib.DB.Models.Event;
using DaldeNor;
using Ignores;

namespace SyncLib.Client.Syncing
{
    public interface ISyncEventGatherer
    {
        bool IsGathering { get; set; }
        bool IsCancelled { get; }

        RecursivePathEntries GetRecursiveEventsFromPath(IPath path);
        Task<RecursivePathEntries> GetRecursiveEventsFromPathAsync(IPath path);

        NewPathEntries GetNewEventsFromPath(IPath path);
        Task<NewPathEntries> GetNewEventsFromPathAsync(IPath path);
    }

    public class SyncEventGatherer : ISyncEventGatherer, ITokenCancelled
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncEventGatherer));
        /// <summary>
        /// May be null; every use is null-conditional.
        /// </summary>
        private readonly ILog syncLog;

        private readonly IClientLocalReplica localReplica;
        private readonly IClientRemoteReplica remoteReplica;

        public bool IsGathering { get; set; }
        /// <summary>
        /// True as soon as any collected token has been cancelled.
        /// </summary>
        public bool IsCancelled => cancellationTokens.Any(s => s.IsCancellationRequested);
        private readonly List<CancellationToken> cancellationTokens = new List<CancellationToken>();

        /// <summary>
        /// Event type values; Copied, Moved and Renamed remote events are rewritten to New in
        /// GetRemoteEvents.
        /// </summary>
        private const string COPIED = "Copied";
        private const string MOVED = "Moved";
        private const string RENAMED = "Renamed";
        private const string NEW = "New";

        public SyncEventGatherer(IClientLocalReplica local, IClientRemoteReplica remote, ILog externalLog = null)
        {
            this.localReplica = local;
            this.remoteReplica = remote;

            // Without a remote replica only the local token is watched, and the remote fetches
            // below return empty lists.
            if(remoteReplica != null) {
                this.cancellationTokens = new List<CancellationToken>{ localReplica.SyncCancellationToken, remoteReplica.SyncCancellationToken };    
            } else {
                this.cancellationTokens = new List<CancellationToken>{ localReplica.SyncCancellationToken };
            }

            this.syncLog = externalLog;
        }

        /// <summary>
        /// Tokens added here are checked by ThrowWhenCancelled inside the fetch loops, but
        /// Task.WaitAll in the gathering methods waits only on the local replica's token.
        /// </summary>
        public void SetToken(CancellationToken token)
        {
            this.cancellationTokens.Add(token);
        }

        public void ThrowWhenCancelled()
        {
            // Called per event and per tree level, so cancellation stops gathering between items
            // and surfaces as OperationCanceledException.
            if (this.IsCancelled) throw new OperationCanceledException();
        }
        

        public RecursivePathEntries GetRecursiveEventsFromPath(IPath path)
        {
            syncLog?.Info("Looking for changes...");

            try
            {
                // Set inside try so the finally resets it on success, failure or cancellation
                // alike.
                IsGathering = true;
                return this.GetEventsForAllNodeInPath(path);
            }
            catch
            {
                throw;
            }
            finally
            {
                IsGathering = false;
            }
        }

        public NewPathEntries GetNewEventsFromPath(IPath path)
        {
            syncLog?.Info("Looking for changes...");

            try
            {
                IsGathering = true;
                return GetChangesAsEventsFromPath(path);
            }
            catch
            {
                throw;
            }
            finally
            {
                IsGathering = false;
            }
        }

        public async Task<RecursivePathEntries> GetRecursiveEventsFromPathAsync(IPath path)
        {
            return await Task.Run(() => GetRecursiveEventsFromPath(path));
        }

        public async Task<NewPathEntries> GetNewEventsFromPathAsync(IPath path)
        {
            return await Task.Run(() => GetNewEventsFromPath(path));
        }


        private RecursivePathEntries GetEventsForAllNodeInPath(IPath path)
        {            
            // GetRemoteEvents contains no await, so it runs fully on this thread before the other
            // three start; those three await Task.Run work and so overlap.
            var localEventsTask = this.GetLocalEvents(path);
            var remoteEventsTask = this.GetRemoteEvents(path);
            var remoteNodesTask = this.GetRemoteNodes(path);
            var localNodesTasks = this.GetLocalNodes(path);
            // Blocks until all four finish; a fault in any throws AggregateException, and
            // cancelling the local replica's token throws OperationCanceledException. Result is
            // then read without further blocking.
            Task.WaitAll(new Task[] {localEventsTask, remoteEventsTask, remoteNodesTask, localNodesTasks}, this.localReplica.SyncCancellationToken);
            List<Events> localNewEvents = localEventsTask.Result;
            List<Events> remoteNewEvents = remoteEventsTask.Result;
            List<INodeInfo> remoteNodes = remoteNodesTask.Result;
            List<INodeInfo> localNodes = localNodesTasks.Result;

            return new RecursivePathEntries
            {
                LocalEvents = localNewEvents,
                RemoteEvents = remoteNewEvents,
                LocalNodes = localNodes,
                RemoteNodes = remoteNodes
            };

        }

        private NewPathEntries GetChangesAsEventsFromPath(IPath path)
        {
            var localEventsTask = this.GetLocalEvents(path);
            var remoteEventsTask = this.GetRemoteEvents(path);
            Task.WaitAll(new[] {localEventsTask, remoteEventsTask}, this.localReplica.SyncCancellationToken);

            List<Events> localEvents = localEventsTask.Result;
            List<Events> remoteNewEvents = remoteEventsTask.Result;

            // Local directory events whose recursive mode is not None end up only in
            // RecursivePaths, keyed by their IPath, while file and non-recursive events stay in
            // LocalEvents. Remote events are not split.
            var allRecursiveEvents = localEvents
                .Where(e => e.GetRecursiveMode() != RecursiveMode.None
                            && e.GetNodeType() == NodeType.Directory)
                .ToList();

            // ToDictionary throws ArgumentException if two such events resolve to equal IPath
            // keys.
            var recursivePaths = allRecursiveEvents.Select(e =>
            {
                var path = localReplica.GetIPathFromRelativePath(e.Path);
                var info = new RecursivePathInfo
                {
                    EventType = e.GetEventType(),
                    Mode = e.GetRecursiveMode()
                };
                return new KeyValuePair<IPath, RecursivePathInfo>(path, info);

            }).ToDictionary(k => k.Key, v => v.Value);

            
            allRecursiveEvents.ForEach(e =>
            {
                // Removes by element, so the same objects selected above leave localEvents.
                localEvents.Remove(e);
            });
            

            return new NewPathEntries
            {
                LocalEvents = localEvents,
                RemoteEvents = remoteNewEvents,
                RecursivePaths = recursivePaths
            };
        }

        /// <summary>
        /// Returns an empty list when there is no remote replica. Events are modified in place; a
        /// cancellation thrown inside ForEach stops the loop and faults the returned task.
        /// </summary>
        private async Task<List<Events>> GetRemoteEvents(IPath path)
        {
            if (this.remoteReplica == null) {
                return new List<Events>();
            }

            syncLog?.Info("Fetching remote events...");

            var remoteEvents = this.remoteReplica.GetNewEvents();
            remoteEvents.ForEach(change =>
            {
                ThrowWhenCancelled();

                change.Path = PathHelper.NormalizeRelativePath(change.Path);
                // Lower-cased key built from the normalised path.
                change.PathKey = change.Path.ToLower();
                change.Parent = PathHelper.NormalizeRelativePath(change.Parent);
                
                
                // Copied, Moved and Renamed all become New; any other type is left unchanged.
                switch(change.EventType) {
                    case COPIED:
                        change.EventType = NEW;
                        break;
                    case MOVED:
                        change.EventType = NEW;
                        break;
                    case RENAMED:
                        change.EventType = NEW;
                        break;

                }
                
                //fix missing data
                if (string.IsNullOrEmpty(change.SyncType)) {
                    change.SetSyncType(SyncPathType.RemoteChange);
                }
                // An empty parent is rebuilt from the path; the ?? keeps it an empty string rather
                // than null when the helper yields null.
                if (string.IsNullOrEmpty(change.Parent) && !string.IsNullOrEmpty(change.Path)) {
                    change.Parent = PathHelper.NormalizeRelativePath(PathHelper.GetParent(change.Path)) ?? "";
                }

                if (string.IsNullOrEmpty(change.SyncStatus)) {
                    change.SetSyncStatus(SyncStatus.NotProcessed);
                }

                if (string.IsNullOrEmpty(change.SyncDirection)) {
                    change.SetSyncDirection(SyncDirection.Both);
                }

                if (string.IsNullOrEmpty(change.RecursiveMode)) {
                    change.SetRecursiveMode(RecursiveMode.None);
                }
            });

            syncLog?.Info($"Fetched {remoteEvents.Count} remote events");

            // Remote events are filtered with FilterMode.Include and local ones with
            // FilterMode.Exclude; with no IgnoreFilter the list is returned unfiltered.
            return this.localReplica.IgnoreFilter?.Filter(remoteEvents, r => r.Path, FilterMode.Include)
                .ToList() ?? remoteEvents;
        }

        private async Task<List<Events>> GetLocalEvents(IPath path)
        {
            syncLog?.Info("Fetching local events...");

            // Runs the replica read on the thread pool so it overlaps the other fetches.
            var localNewEvents = await Task.Run(() => this.localReplica.GetNewEvents());

            // An empty key keeps every event. Otherwise only events under path.Key are kept,
            // comparing against PathKey as stored by the replica, since PathKey is recomputed only
            // further down.
            if (!string.IsNullOrEmpty(path.Key)) {
                localNewEvents = localNewEvents.Where(le => le.PathKey.StartsWith(PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key)))
                    .ToList();
            }

            localNewEvents.ForEach(change =>
            {
                this.ThrowWhenCancelled();

                change.Path = PathHelper.NormalizeRelativePath(change.Path);
                change.Parent = PathHelper.NormalizeRelativePath(change.Parent);
                change.PathKey = change.Path.ToLower();

                //fix missing data
                if (string.IsNullOrEmpty(change.SyncType)) {
                    change.SetSyncType(SyncPathType.LocalChange);
                }

                // Unlike remote events, a null parent becomes an empty string instead of being
                // derived from the path.
                if (change.Parent == null) {
                    change.Parent = "";
                }

                if (string.IsNullOrEmpty(change.SyncStatus)) {
                    change.SetSyncStatus(SyncStatus.NotProcessed);
                }

                if (string.IsNullOrEmpty(change.SyncDirection)) {
                    change.SetSyncDirection(SyncDirection.Both);
                }

                if (string.IsNullOrEmpty(change.RecursiveMode)) {
                    change.SetRecursiveMode(RecursiveMode.None);
                }
            });

            syncLog?.Info($"Fetched {localNewEvents.Count} local events");

            return this.localReplica.IgnoreFilter != null ? this.localReplica.IgnoreFilter.Filter(localNewEvents, r => r.Path, FilterMode.Exclude).ToList() : localNewEvents;
        }


        private async Task<List<INodeInfo>> GetRemoteNodes(IPath path)
        {
            // Level-order walk: each round fetches the children of every current parent in one
            // call, and the directories among them become the next round's parents, until a round
            // yields no directories. The start path itself is not added; e.g. a root with folders
            // A, B and file f returns A, B, f in round 1 and the contents of A and B in round 2.
            var parentPaths = new List<IPath> {path};
            var nodes = new List<INodeInfo>();

            syncLog?.Info("Fetching remote nodes...");

            do
            {
                ThrowWhenCancelled();

                syncLog?.Info($"Gathering remote child nodes from {parentPaths.Count} parent node(s)");

                var childs = await this.GetRemoteChildNodes(parentPaths);
                var childPaths = childs.Where(n => n.Type == NodeType.Directory).Select(n => n.Path);

                parentPaths.Clear();
                parentPaths.AddRange(childPaths);
                nodes.AddRange(childs);
            } while (parentPaths.Count > 0);

            syncLog?.Info($"Fetched {nodes.Count} remote nodes...");
            return nodes;
        }

        private async Task<List<INodeInfo>> GetRemoteChildNodes(List<IPath> parentPaths)
        {
            var nodes = new List<INodeInfo>();
            // No remote replica yields no children, which ends the walk after one round.
            if (this.remoteReplica == null) {
                return nodes;
            }

            try
            {
                // The token passed to Task.Run only prevents the work from starting once
                // cancelled; it does not stop a running GetChildNodes call.
                nodes = await Task.Run(() => this.remoteReplica.GetChildNodes(parentPaths), this.localReplica.SyncCancellationToken);
            }
            catch (Exception e)
            {
                // Unwraps an AggregateException to its first inner exception before checking;
                // throw; below still rethrows the exception as caught, not the unwrapped one.
                if (e is AggregateException) e = (e as AggregateException).Flatten().InnerException;

                if (e is SyncException)
                {
                    var se = e as SyncException;
                    if (se.Code == ResponseCode.Aborted) throw;
                    // Cancelled becomes OperationCanceledException to match the other cancellation
                    // paths; Aborted and every other code or exception propagate.
                    if (se.Code == ResponseCode.Cancelled) throw new OperationCanceledException("SyncException cancel", e);
                    // Offline ends this level empty, so the walk stops with the nodes gathered so
                    // far.
                    if (se.Code == ResponseCode.Offline) return nodes;

                    throw;
                }
                else
                {
                    throw;
                }
            }

            return nodes;
        }

        private async Task<List<INodeInfo>> GetLocalNodes(IPath path)
        {
            var parentPaths = new List<IPath>() {path};
            var nodes = new List<INodeInfo>();

            syncLog?.Info("Fetching local nodes...");

            do
            {
                ThrowWhenCancelled();

                syncLog?.Info($"Gathering local childs nodes fom {parentPaths.Count} parent node(s)");

                var childs = await this.GetLocalChildNodes(parentPaths);
                var childPaths = childs.Where(n => n.Type == NodeType.Directory)
                    .Select(n => n.Path)
                    .ToList();

                parentPaths.Clear();
                parentPaths.AddRange(childPaths);
                nodes.AddRange(childs);
            } while (parentPaths.Count > 0);

            syncLog?.Info($"Fetched {nodes.Count} local nodes");
            return nodes;
        }

        /// <summary>
        /// Any failure is logged and passed on to the caller, so a failed read ends the
        /// gathering instead of trimming the local tree.
        /// </summary>
        private async Task<List<INodeInfo>> GetLocalChildNodes(List<IPath> parentPaths)
        {
            var localNodes = new List<INodeInfo>();

            try
            {
                localNodes = await Task.Run(() => this.localReplica.GetChildNodes(parentPaths), this.localReplica.SyncCancellationToken);
            }
            catch (Exception e)
            {
                log?.Info("Gathering child nodes failed", e);
                throw;
            }

            return localNodes;
        }

        private void EnsureOneEventOnPath(List<Events> events)
        {
            //because SQL ist not case sensitive
            var conflictEvents = events.GroupBy(e => e.PathKey)
                .Where(g => g.Count() > 0);
            foreach (var ce in conflictEvents)
            {
                ce.Select(g => g);
            }

        }
    }
}
