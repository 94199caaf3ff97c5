/*
 * Runs indexing jobs one at a time on a single background thread. Callers schedule full,
 * single-path, multi-path or filesystem-event jobs and get back a Guid and a ManualResetEvent. The
 * first scheduling call starts the thread, which polls once a second and takes event jobs before
 * path jobs. It runs the delegate registered through the Set*Func methods, stores the bool result
 * under the Guid, then sets and disposes the job's event. A job whose delegate was never set
 * throws inside the worker and is recorded as false. A cancellation token, the internal
 * cancellation source, DoCancel or Dispose ends the loop after the current job.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Logging;

using DaldeNor;


using IO.Path;
using IO.filesystem.Watcher;
using SyncLib.Indexing;


namespace SyncLib.Index
{
	public abstract class Indexscheduler : Cancellable, IIndexscheduler
	{
		/// <summary>
		/// One queued job; ScheduleId keys its result in indexResults, and ResetEvent is signalled
		/// and disposed once the job ends or is drained.
		/// </summary>
		protected struct ScheduleParams
		{
			public Guid ScheduleId;
			public object Data;
			public ScheduledAction ActionType;
			public ManualResetEvent ResetEvent;
		}


		protected enum ScheduledAction
		{
			FullIndex,
			PathIndex,
			PathsIndex,
			EventIndex
		}


		static readonly ILog log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);


		public string WorkspaceName { get; private set; }
		/// <summary>
		/// These flags only look at the queues, which empty as soon as a job is dequeued, so they
		/// turn false while the last job may still be running.
		/// </summary>
		public bool IndexBussy { get { return PathIndexBussy || EventIndexBussy;} }
		public bool PathIndexBussy {  get { return !indexQueue.IsEmpty; } }
		public bool EventIndexBussy { get { return !replicaEventsQueue.IsEmpty; } }


		readonly bool disposed;


		Func<bool> fullIndexFunc;
		Func<IPath, bool> pathIndexFunct;
		Func<IEnumerable<IPath>, bool> pathsIndexFunc;
		Func<IEnumerable<IFilesystemEvent>, bool> eventIndexFunc;


		ConcurrentQueue<ScheduleParams> indexQueue = new ConcurrentQueue<ScheduleParams>();
		ConcurrentQueue<ScheduleParams> replicaEventsQueue = new ConcurrentQueue<ScheduleParams>();
		/// <summary>
		/// Results stay here until GetIndexResult removes them.
		/// </summary>
		readonly ConcurrentDictionary<Guid, bool> indexResults = new ConcurrentDictionary<Guid, bool>();


		Thread indexThread;
		readonly object syncRoot = new object();


		const string CALLER = "IndexScheduler";

		
		bool isRunning;


		readonly LogGroup externalLog;

		/// <summary>
		/// Job currently run by the worker thread, or null between jobs;
		/// GetAllRelevantScheduledIndexes reads it.
		/// </summary>
		ScheduleParams? activeIndex;

		bool loopCancelled;
		/// <summary>
		/// If this is still None when the thread starts, StartIndexThreadIfNeeded replaces it with
		/// the token of an internal source that Dispose cancels.
		/// </summary>
		CancellationToken cancelToken = CancellationToken.None;
		CancellationTokenSource cancelSource;


		public Indexscheduler(LogGroup externalLog, string name)
		{
			WorkspaceName = name;
			this.externalLog = externalLog;
		}


		public Indexscheduler(LogGroup externalLog, string name, CancellationToken token)
		{
			WorkspaceName = name;
			this.externalLog = externalLog;
			this.cancelToken = token;
		}


		public void SetToken(CancellationToken token)
		{ cancelToken = token; }


		/// <summary>
		/// Cancel runs on a pool task, so the OperationCanceledException is thrown without waiting
		/// for cancellation handling.
		/// </summary>
		public void ThrowWhenCancelled()
		{
			if (cancelToken.IsCancellationRequested)
			{
				_ = Task.Run(() => Cancel(new CancellationInfo(CALLER, "Indexer cancellation token triggered")));
				throw new OperationCanceledException();
			}

			if (cancelSource != null && cancelSource.IsCancellationRequested)
			{
				_ = Task.Run(() => Cancel(new CancellationInfo(CALLER, "Indexer cancellation source triggered")));
				throw new OperationCanceledException();
			}
		}


		public void SetFullIndexFunc(Func<bool> func)
		{ fullIndexFunc = func; }


		public void SetPathIndexFunct(Func<IPath, bool> func)
		{ pathIndexFunct = func; }


		public void SetPathsIndexFunc(Func<IEnumerable<IPath>, bool> func)
		{ pathsIndexFunc = func; }


		public void SetEventIndexFunc(Func<IEnumerable<IFilesystemEvent>, bool> func)
		{ eventIndexFunc = func; }


		/// <summary>
		/// The isRunning check is repeated inside the lock and isRunning is set before the new
		/// thread starts, so close concurrent calls start only one thread.
		/// </summary>
		void StartIndexThreadIfNeeded()
		{
			if (isRunning)
				return;

			lock (syncRoot)
			{
				if (isRunning)
					return;

				isRunning = true;

				if (cancelToken.Equals(CancellationToken.None))
				{
					cancelSource = new CancellationTokenSource();
					cancelToken = cancelSource.Token;
				}

				indexThread = new Thread(RunScheduler)
				{
					Name = $"IndexSchedulerThread: {WorkspaceName}",
					IsBackground = true
				};

				indexThread.Start();
			}
		}


		/// <summary>
		/// isRunning is cleared in the finally block when the loop ends or throws, so the next
		/// scheduling call starts a fresh thread.
		/// </summary>
		void RunScheduler()
		{
			try
			{
				isRunning = true;
				loopCancelled = false;

				while (RunningIsAllowed())
				{
					// One job is handled per pass; with nothing queued the thread sleeps a second
					// before rechecking cancellation.
					if (IndexBussy)
						IndexQueuedPaths();
					else
						Task.Delay(1000).Wait();
				}

				externalLog?.Info("Index scheduler has stopped");
			}
			catch (ThreadAbortException ex)
			{ log.Debug("Index scheduler thread aborted", ex); }
			catch (Exception ex)
			{
				externalLog?.Info("Exception occured in index scheduler");
				log.Info("Exception occured in index scheduler", ex);
			}
			finally
			{ isRunning = false; }
		}


		/// <summary>
		/// Returns false once the token is cancelled or DoCancel or Dispose has set loopCancelled.
		/// </summary>
		bool RunningIsAllowed()
		{
			try
			{
				if (cancelToken.IsCancellationRequested || loopCancelled)
					return false;
				return true;
			}
			catch (Exception)
			{ return false; }
		}


		/// <summary>
		/// Event jobs always take priority, so a path job runs only when the event queue is empty
		/// at that pass.
		/// </summary>
		void IndexQueuedPaths()
		{
			if (EventIndexBussy)
			{
				IndexEvents();
				return;
			}
				
			if (PathIndexBussy)
				IndexPaths();
		}


		void IndexEvents()
		{
			if (!replicaEventsQueue.TryDequeue(out ScheduleParams scheduled))
				return;


			if (scheduled.ActionType != ScheduledAction.EventIndex)
				return;


			// Data that is not an event list is recorded as a failed job, and its waiter is still
			// released.
			if (!(scheduled.Data is List<IFilesystemEvent> paths))
			{
				indexResults.TryAdd(scheduled.ScheduleId, false);

				// The event may already be disposed, for example by
				// GetAllRelevantScheduledIndexes, so errors from setting it are ignored.
				try { SetResetEvent(scheduled.ResetEvent); }
				catch { }

				return;
			}

			try
			{
				activeIndex = scheduled;
				var result = eventIndexFunc(paths);
				indexResults.TryAdd(scheduled.ScheduleId, result);

				// If the index function throws, the reset event is set in the catch block, so a
				// caller waiting on it is still released.
				try { SetResetEvent(scheduled.ResetEvent); }
				catch { }
			}
			catch (Exception ex)
			{
				indexResults.TryAdd(scheduled.ScheduleId, false);
				log.Error("Exception wile indexing events", ex);

				try { SetResetEvent(scheduled.ResetEvent); }
				catch { }

			}
			finally { activeIndex = null; }
		}
		

		void IndexPaths()
		{
			ScheduleParams scheduled;

			var success = false;
			// The lock matches the one taken by the Schedule methods and ResetPathQueue, which can
			// replace the queue object.
			lock (indexQueue)
				success = indexQueue.TryDequeue(out scheduled);

			if (success)
			{
				try
				{
					var res = false;
					activeIndex = scheduled;
					switch (scheduled.ActionType)
					{
						case ScheduledAction.FullIndex:
						{
							// A full index first drains every queued path job; their events are
							// set but no result is stored, so GetIndexResult returns false for
							// them.
							ResetPathQueue();
							res = fullIndexFunc();
							break;
						}
						case ScheduledAction.PathIndex:
						{
							// If Data has the wrong type, res stays false and that is stored as
							// the result.
							if (scheduled.Data is IPath path)
								res = pathIndexFunct.Invoke(path);

							break;
						}
						case ScheduledAction.PathsIndex:
						{
							if (scheduled.Data is List<IPath> paths)
								res = pathsIndexFunc.Invoke(paths);

							break;
						}
					}

					// Guids are unique, so TryAdd only fails if a result already exists for this
					// job.
					indexResults.TryAdd(scheduled.ScheduleId, res);

					try { SetResetEvent(scheduled.ResetEvent); }
					catch { }
				}
				catch (Exception ex)
				{
					indexResults.TryAdd(scheduled.ScheduleId, false);
					log.Error($"Exception wile indexing {scheduled.ActionType.ToString()}", ex);

					try { SetResetEvent(scheduled.ResetEvent); }
					catch { }
				}
				finally { activeIndex = null; }
			}
		}


		/// <summary>
		/// Drained jobs are signalled without a result; the queue is then replaced with a new,
		/// empty one.
		/// </summary>
		void ResetPathQueue()
		{
			lock (indexQueue)
			{
				while (!indexQueue.IsEmpty)
				{
					if (indexQueue.TryDequeue(out ScheduleParams scheduled))
					{
						try { SetResetEvent(scheduled.ResetEvent); }
						catch { }
					}
				}
				indexQueue = new ConcurrentQueue<ScheduleParams>();
			}
		}


		/// <summary>
		/// Same as ResetPathQueue for the event queue, but without a lock.
		/// </summary>
		void ResetEventQueue()
		{
			while (!replicaEventsQueue.IsEmpty)
			{
				if (replicaEventsQueue.TryDequeue(out ScheduleParams scheduled))
				{
					try { SetResetEvent(scheduled.ResetEvent); }
					catch { }
				}
			}

			replicaEventsQueue = new ConcurrentQueue<ScheduleParams>();
		}


		public (Guid scheduleId, ManualResetEvent resetEvent) ScheduleFullIndex()
		{
			StartIndexThreadIfNeeded();

			externalLog?.Info("Scheduling full index");

			lock (indexQueue)
			{
				var guid = Guid.NewGuid();
				var reset = new ManualResetEvent(false);

				var sched = new ScheduleParams()
				{
					ScheduleId = guid,
					ActionType = ScheduledAction.FullIndex,
					Data = null,
					ResetEvent = reset
				};
				
				indexQueue.Enqueue(sched);

				return (guid, reset);
			}
		}
		

		public (Guid scheduleId, ManualResetEvent resetEvent) SchedulePathIndex(IPath path)
		{
			StartIndexThreadIfNeeded();

			externalLog?.Info("Scheduling path index");

			lock (indexQueue)
			{
				var guid = Guid.NewGuid();
				var reset = new ManualResetEvent(false);

				var sched = new ScheduleParams()
				{
					ScheduleId = guid,
					ActionType = ScheduledAction.PathIndex,
					Data = path,
					ResetEvent = reset
				};
				
				indexQueue.Enqueue(sched);

				return (guid, reset);
			}
		}


		/// <summary>
		/// ToList takes a snapshot, so later changes to the caller's sequence do not affect the
		/// queued job.
		/// </summary>
		public (Guid scheduleId, ManualResetEvent resetEvent) SchedulePathsIndex(IEnumerable<IPath> paths)
		{
			StartIndexThreadIfNeeded();

			externalLog?.Info("Scheduling multiple path index");

			lock (indexQueue)
			{
				var guid = Guid.NewGuid();
				var reset = new ManualResetEvent(false);

				var sched = new ScheduleParams()
				{
					ScheduleId = guid,
					ActionType = ScheduledAction.PathsIndex,
					Data = paths.ToList(),
					ResetEvent = reset
				};
				
				indexQueue.Enqueue(sched);
				return (guid, reset);
			}
		}


		/// <summary>
		/// Unlike the path jobs, events are enqueued without a lock.
		/// </summary>
		public (Guid scheduleId, ManualResetEvent resetEvent) ScheduleEventIndex(IEnumerable<IFilesystemEvent> events)
		{
			StartIndexThreadIfNeeded();

			externalLog?.Info("Scheduling filesystem event index");

			{
				var guid = Guid.NewGuid();
				var reset = new ManualResetEvent(false);

				var sched = new ScheduleParams()
				{
					ScheduleId = guid,
					ActionType = ScheduledAction.EventIndex,
					Data = events.ToList(),
					ResetEvent = reset
				};
				
				replicaEventsQueue.Enqueue(sched);
				return (guid, reset);
			}
		}


		/// <summary>
		/// TryRemove makes each result readable once; an unknown Guid, a result already read, or a
		/// job not yet finished also returns false, just like a failed job.
		/// </summary>
		public bool GetIndexResult(Guid guid)
		{
			if (indexResults.TryRemove(guid, out bool result))
				return result;
			return false;
		}

		/// <summary>
		/// Polls every 500 ms until both queues are empty; this can return while the last dequeued
		/// job is still running.
		/// </summary>
		public void WaitForCompletion()
		{
			while (IndexBussy)
				Task.Delay(500).Wait();
		}


		public void WaitForPathIndexCompletion()
		{
			while (PathIndexBussy)
				Task.Delay(500).Wait();
		}


		public void WaitForEventIndexCompletion()
		{
			while (EventIndexBussy)
				Task.Delay(500).Wait();
		}


		/// <summary>
		/// Only sets the flag; the loop exits at its next check, after any job in progress.
		/// </summary>
		protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
		{
			loopCancelled = true;
			confirmCancel.Confirm();
		}


		/// <summary>
		/// Collects the active job and every queued job, setting each one's event. A full index,
		/// active or queued, discards what was collected so far and drains both queues. Example:
		/// path queue [A, Full, B] and events [E1]; at Full the list [A] is cleared, and
		/// ResetPathQueue and ResetEventQueue drain B and E1. The result is [Full].
		/// </summary>
		protected List<ScheduleParams> GetAllRelevantScheduledIndexes()
		{
			var indexes = new List<ScheduleParams>();

			if (activeIndex != null)
			{
				if (activeIndex.Value.ActionType == ScheduledAction.FullIndex)
				{
					indexes.Clear();
					ResetPathQueue();
					ResetEventQueue();
				}

				indexes.Add(activeIndex.Value);
				SetResetEvent(activeIndex.Value.ResetEvent);
			}
			
			while (PathIndexBussy)
			{
				if (indexQueue.TryDequeue(out ScheduleParams item))
				{
					if (item.ActionType == ScheduledAction.FullIndex)
					{
						indexes.Clear();
						ResetPathQueue();
						ResetEventQueue();
					}

					indexes.Add(item);
					SetResetEvent(item.ResetEvent);
				}
			}

			while (EventIndexBussy)
			{
				if (replicaEventsQueue.TryDequeue(out ScheduleParams item))
				{
					indexes.Add(item);
					SetResetEvent(item.ResetEvent);
				}
			}
			
			return indexes;
		}


		/// <summary>
		/// The finalizer passes false, so the cancellation source is cancelled but not disposed.
		/// </summary>
		~Indexscheduler()
		{ Dispose(false); }


		/// <summary>
		/// The event is disposed right after it is set, so no call to Set on it can succeed
		/// afterwards.
		/// </summary>
		void SetResetEvent(ManualResetEvent evnt)
		{
			evnt.Set();
			evnt.Dispose();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			try
			{
				// Stops the loop, releases every waiter on queued jobs, and cancels the internal
				// source so the token checked by RunningIsAllowed also reports cancellation.
				loopCancelled = true;
				ResetPathQueue();
				ResetEventQueue();

				cancelSource?.Cancel();

				if (disposing)
					cancelSource?.Dispose();			

			}
			catch (Exception ex)
			{ log.Error("Error disposing index scheduler", ex); }
			finally 
			{
				indexThread = null;
				cancelSource = null;
				activeIndex = null;
				cancelToken = CancellationToken.None;
			}

			base.Dispose(disposing);
		}
	}
}
