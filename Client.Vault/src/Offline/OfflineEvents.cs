/*
 * Runs one offline scan at a time: Update claims a flag atomically, asks IOfflineChanges for
 * modified, removed and added nodes, and turns each node into a local-change event. The three
 * lists are applied in that order, in batches of 1000. Updated reports success after a full run,
 * or the exception after a failure, and a call made while a scan runs returns without raising it.
 */
using System.Collections.Generic;
using IO;
using IO.Path;
using SyncLib.Archive;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.FileSystem;
using IPath = IO.Path.IPath;
using MoreLinq;
using System;

namespace Client.Vault.Offline
{
    /// <summary>
    /// Turns disk-versus-archive differences into pending local-change events. Before each batch of
    /// events is handed to the replica, the archive is brought in line for that batch.
    /// </summary>
    internal class OfflineEvents : IOfflineEvents
    {
        #region private fields

        /// <summary>
        /// 1 while an update runs, 0 otherwise.
        /// </summary>
        private int threadSafeBoolBackValue = 0; //>>never use this directly<<

        private readonly IClientArchive archive;
        private readonly IOfflineChanges offlineChanges;

        private readonly IClientReplicaChanges replicaChanges;
        #endregion

        #region public properties

        public event EventHandler<UpdateEventArgs> Updated;

        public bool IsUpdating
        {
            get
            {
                // Swapping 1 for 1 never changes the value, so this acts as an atomic read of the
                // flag.
                return (System.Threading.Interlocked.CompareExchange(ref threadSafeBoolBackValue, 1, 1) == 1);
            }
            set
            {
                // Each branch swaps only from the opposite value, so setting the current value
                // leaves it as it is.
                if (value)
                    System.Threading.Interlocked.CompareExchange(ref threadSafeBoolBackValue, 1, 0);
                else
                    System.Threading.Interlocked.CompareExchange(ref threadSafeBoolBackValue, 0, 1);
            }
        }
        #endregion

        #region public methods
        public void Update(IPath path)
        {
            // If the flag was already 1, another update holds it, and this call returns at once
            // without raising Updated.
            if (System.Threading.Interlocked.CompareExchange(ref threadSafeBoolBackValue, 1, 0) != 0)
                return;

            try
            {
                // The claim above already set the flag to 1, so this leaves it unchanged.
                IsUpdating = true;

                var changedItems = offlineChanges.GetChanges(path);

                // CreateEvents is lazy, so events are built only as UpdateEventsAndArchive
                // enumerates each list.
                var updateEntries = CreateEvents(changedItems.modified, EventType.DataUpdated);
                var removedEntries = CreateEvents(changedItems.removed, EventType.Deleted);
                var fetchedEntries = CreateEvents(changedItems.added, EventType.New);

                // Each type finishes all its batches before the next type starts.
                UpdateEventsAndArchive(updateEntries, EventType.DataUpdated);
                UpdateEventsAndArchive(removedEntries, EventType.Deleted);
                UpdateEventsAndArchive(fetchedEntries, EventType.New);

                // Cleared before Updated is raised, so a handler can claim a new Update; the
                // finally repeats the clear on every path.
                IsUpdating = false;
                Updated?.Invoke(this, new UpdateEventArgs());

            }
            catch (Exception ex)
            {
                // Batches handled before the throw stay applied. An exception thrown by an Updated
                // handler in the success call also ends up here, raising Updated a second time
                // with Success false.
                IsUpdating = false;
                Updated?.Invoke(this, new UpdateEventArgs(ex));
            }
            finally
            {
                IsUpdating = false;
            }
        }
        

        #endregion

        #region private methods

        /// <summary>
        /// Every change becomes a non-recursive, normal-priority local change, stored under the names the
        /// watched changes are stored and their handlers found by (New, DataUpdated, Deleted; LocalChange).
        /// Added nodes use EventType.New.
        /// </summary>
        private IEnumerable<Entry> CreateEvents(List<INodeInfo> changes, EventType eventType)
        {
            foreach (var node in changes)
            {
                
                ClientEventInfo eventInfo = new ClientEventInfo(node.Path, eventType, node.Type)
                {
                    SyncDirection = SyncDirection.UploadToClient, // local
                    HighPriority = false,
                    SyncType = SyncPathType.LocalChange,
                    SyncStatus = SyncStatus.None,
                    RecursiveMode = RecursiveMode.None,
                    Revert = false
                    
                };

                yield return new Entry(){Event = new Event(eventInfo), Node = node};
            }
        }
        
        
        /// <summary>
        /// Empty input yields no batch, so no archive or replica call. Example: 2,500 entries give
        /// batches of 1000, 1000 and 500, and each batch goes to the archive method matching
        /// eventType, then to HandleEvents.
        /// </summary>
        private void UpdateEventsAndArchive(IEnumerable<Entry> entries, EventType eventType)
        {
            var batched = entries.Batch(1000);
            foreach (var batch in batched)
            {
                List<Event> events = new List<Event>();
                List<INodeInfo> nodes = new List<INodeInfo>();
                foreach (var entry in batch)
                {
                    events.Add(entry.Event);
                    nodes.Add(entry.Node);
                }

                // eventType picks the archive call; the events already carry the same type from
                // CreateEvents.
                switch (eventType)
                {
                    case EventType.DataUpdated:
                        archive.UpdateNodes(nodes);
                        break;
                    case EventType.Deleted:
                        archive.RemoveNodes(nodes);
                        break;
                    case EventType.New:
                        archive.AddNodes(nodes);
                        break;
                }
                replicaChanges.HandleEvents(events);
            }
        }

        #endregion

        #region construct
        public OfflineEvents(IOfflineChanges offlineChanges, IClientReplicaChanges replicaChanges, IClientArchive archive)
        {
            this.offlineChanges = offlineChanges;
            this.replicaChanges = replicaChanges;
            this.archive = archive;
        }
        #endregion
        /// <summary>
        /// Pairs an event with its node so one pass over the entries fills both the event list and
        /// the archive node list.
        /// </summary>
        private struct Entry
        {
            public Event Event;
            public INodeInfo Node;
        }
    }
    /// <summary>
    /// Success is true only from the parameterless constructor; the other constructor sets it false
    /// and keeps the exception in Ex.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public readonly bool Success;

        public readonly Exception Ex;

        public UpdateEventArgs()
        {
            this.Success = true;
        }

        public UpdateEventArgs(Exception ex)
        {
            this.Success = false;
            this.Ex = ex;
        }
    }
    
    
}
