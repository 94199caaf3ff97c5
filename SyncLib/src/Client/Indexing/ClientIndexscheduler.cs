/*
 * Saves the scheduler's queued work when it is cancelled, so that it can be restored later. On
 * cancellation the queued schedule parameters are gathered, each one is turned into IndexPath
 * records by its action type, and the list goes to the shared pathsToIndex store. ClientIndexer
 * later reads that store through ClearAllFileSystemEvents and reschedules the entries. The cancel
 * confirmation is always signalled, even if this gathering or saving fails.
 */
using DaldeNor;
using Logging;
using System;
using System.Collections.Generic;
using IO.Path;
using System.Threading;
using SyncLib.Event;
using SyncLib.Index;
using SyncLib.Indexing;
using SyncLib.Client.DB;

namespace SyncLib.Client.Indexing
{
    public class ClientIndexscheduler : Indexscheduler
    {
        private bool disposed = false;
        private IPathFactory pathfactory;
        private IPathsToIndex pathsToIndex;

        /// <summary>
        /// Creates a new indexscheduler instance
        /// </summary>
        /// <param name="externalLog">the external log</param>
        /// <param name="name">the name of the indexscheduler</param>
        public ClientIndexscheduler(LogGroup externalLog, string name, IPathsToIndex pathsToIndex, IPathFactory pathfactory)
            :base(externalLog, name)
        {
            this.pathfactory = pathfactory;
            this.pathsToIndex = pathsToIndex;
        }

        /// <summary>
        /// Creates a new indexscheduler instance
        /// </summary>
        /// <param name="externalLog">the external log</param>
        /// <param name="name">the name of the indexscheduler</param>
        /// <param name="token">the cancellation token for the indexscheduler</param>
        public ClientIndexscheduler(LogGroup externalLog, string name, IPathsToIndex pathsToIndex, IPathFactory pathfactory, CancellationToken token)
            : base(externalLog, name, token)
        {
            this.pathfactory = pathfactory;
            this.pathsToIndex = pathsToIndex;
        }

        /// <summary>
        /// Cancels the indexscheduler
        /// </summary>
        /// <param name="confirmCancel">the confirm cancel instance</param>
        /// <param name="info">necessary information for cancellation</param>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                // The queue is captured and saved before confirming, so the saved list reflects
                // what was still pending at the moment of cancellation.
                List<ScheduleParams> currentQueuedParams = GetAllRelevantScheduledIndexes();
                List<IndexPath> indexPaths = GetIndexPaths(currentQueuedParams);
                pathsToIndex.Create(indexPaths);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged; the catch only exists so the finally block
                // below runs first.
                throw;
            }
            finally
            {
                // Confirm sits in finally so whoever waits on the cancellation is released even
                // when reading the queue or writing to pathsToIndex throws.
                confirmCancel.Confirm();
            }
        }

        /// <summary>
        /// Params whose Data does not have the type the action expects, and actions with no case
        /// here, are silently dropped. Example: a FullIndex followed by a PathsIndex holding two
        /// paths gives three entries, the first built from an empty relative path with the flag
        /// true.
        /// </summary>
        private List<IndexPath> GetIndexPaths(List<ScheduleParams> scheduleParams)
        {
            List<IndexPath> toIndexPaths = new List<IndexPath>();
            foreach (var param in scheduleParams)
            {
                ScheduledAction action = param.ActionType;

                switch (action)
                {
                    case ScheduledAction.FullIndex:
                        // A full index has no path data, so it is recorded as the path made from
                        // an empty relative path with the flag set to true; single paths pass
                        // false.
                        toIndexPaths.Add(new IndexPath(pathfactory.CreateFromRelativePath(""), true));
                        break;
                    case ScheduledAction.PathIndex:
                        if (param.Data is IPath data1)
                        {
                            toIndexPaths.Add(new IndexPath(data1, false));
                        }
                        break;
                    case ScheduledAction.PathsIndex:
                        if (param.Data is List<IPath> data2)
                        {
                            data2.ForEach((path) =>
                            {
                                toIndexPaths.Add(new IndexPath(path, false));
                            });
                        }
                        break;
                    case ScheduledAction.EventIndex:
                        // Event entries keep the event type and the rename-candidate flag, so
                        // ClientIndexer can rebuild equivalent replica events when it reloads
                        // them.
                        if (param.Data is List<IO.filesystem.Watcher.IFilesystemEvent> data3)
                        {
                            data3.ForEach((evnt) =>
                            {
                                toIndexPaths.Add(new IndexPath(evnt.Path, evnt.EventType, evnt.IsRenameCandidate));
                            });
                        }
                        break;
                    default:
                        break;
                }
            }

            return toIndexPaths;
        }

        /// <summary>
        /// Returns at once when already disposed; otherwise disposal is left entirely to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            base.Dispose(disposing);
        }
    }
}
