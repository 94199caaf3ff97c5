/*
 * Keeps the local LockManager in step with the server's locks for each workspace. Constructing it
 * wires three handlers. When a workspace subscription completes, all of that workspace's locks are
 * fetched in the background and registered. Lock and unlock events raised by WorkspaceUpdater
 * fetch or drop a single lock. Every lock path is resolved against the workspace's local replica
 * folder through GetPath, which throws when the workspace or replica is unknown. Those exceptions
 * are caught and logged in each handler, so a failed update never propagates back to the event
 * source.
 */
using System;
using System.Threading.Tasks;
using Logging;
using BelnoZo.Business;
using Sync.Messaging.Messages.Action.Event;
using Sync.Messaging.Messages.Events.Event;
using Sync.Shared.Messaging.Messages.Objects;
using Sync.Utilities;

namespace BelnoZo.Presentation {

	class LockUpdater {

		/// <summary>
		/// Shared instance created on the first GetInstance call. Each constructed instance
		/// subscribes its own handlers, so two instances would each handle every event.
		/// </summary>
		private static LockUpdater _objLockUpdater;
		private readonly ILog log = LogManager.GetClassLogger(typeof(LockManager));

		public static LockUpdater GetInstance()
		{
			if (_objLockUpdater == null)
			{
				_objLockUpdater = new LockUpdater();
			}

			return _objLockUpdater;
		}

		public LockUpdater()
		{
			WorkspaceSubscriptionManager.getInstance().Subscribed += LockManager_Subscribed;
			WorkspaceUpdater.LockReceived += WorkspaceUpdater_LockReceived;
			WorkspaceUpdater.UnLockReceived += WorkspaceUpdater_UnLockReceived;
		}

		private void LockManager_Subscribed(object sender, Workspace pWorkspace)
		{
			// Runs off the caller's thread because the request is waited on synchronously and
			// failed attempts sleep for seconds.
			Task.Run(() =>
			{
				int vRetries = 0;
				// Allows up to five attempts. A successful response breaks out of the loop. Any
				// failure, including a non-OK status turned into an exception, is logged, counted
				// and followed by a 5-second pause. A workspace that never answers therefore gives
				// up after about 25 seconds with only the logged errors.
				do
				{
					try
					{
						var vTask = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(pWorkspace)
							.Request<Sync.Messaging.Messages.Response.GetLocks>(new Sync.Messaging.Messages.Request.GetLocks(pWorkspace.Name));
						vTask.Wait();

						if ((vTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) && vTask.Result.Status == Messaging.Enum.ResponseCode.OK)
						{
							foreach (Lock vLock in vTask.Result.Locks)
							{
								var vPath = GetPath(pWorkspace.Name, vLock.Path);
								// The node type comes from the local disk. An existing directory
								// at the absolute path is a Directory; anything else, including a
								// path not present locally, is treated as a File.
								LockManager.Instance.Lock(vLock.WorkspaceName, vLock.Email, vPath,
									System.IO.Directory.Exists(vPath.Absolute) ? IO.NodeType.Directory : IO.NodeType.File,
									(long)vLock.Expiry, vLock.LocationID);
							}
							break;
						}
						else
						{
							// Throwing here sends a non-OK response into the same catch-and-retry
							// path as a transport failure.
							throw new Exception((vTask.Result != null) ? vTask.Result.Status.ToString() : "Request Failed");
						}
					}
					catch (Exception ex)
					{
						log.Error("Was unable to fetch the locks for " + pWorkspace.Name + ": " + ex.Message + System.Environment.NewLine
							+ ", retrying in 5 seconds...");
						vRetries++;
						System.Threading.Thread.Sleep(5000);
					}
				} while (vRetries < 5);
			});
		}

		/// <summary>
		/// Removes the lock locally using the path and location id carried by the event, without a
		/// server request. A failure to resolve the path is only logged.
		/// </summary>
		private void UnLock(string pWorkspaceName, string pRelativePath, string pLocationId)
		{
			try
			{
				var vPath = GetPath(pWorkspaceName, pRelativePath);
				LockManager.Instance.Unlock(pWorkspaceName, vPath, pLocationId);
			}
			catch (Exception ex)
			{
				log.Error("Unable to UnLock path: " + ex.Message);
			}
		}

		/// <summary>
		/// Asks the server for the one lock named by the event and registers it locally. It makes a
		/// single attempt, and any failure is logged without retry.
		/// </summary>
		private void Lock(string pWorkspaceName, string pPath)
		{
			try
			{
				var vWorkspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
				if (vWorkspace == null)
				{
					throw new Exception("Unable to find Workspace for " + pWorkspaceName);
				}
				var vConnection = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(vWorkspace);
				if (vConnection == null)
				{
					throw new Exception("Unable to get connection for " + pWorkspaceName);
				}
				var vPath = GetPath(pWorkspaceName, pPath);
				// The request carries the relative path as received, while vPath is the
				// replica-resolved path used for the local lock.
				var vTask = vConnection.Request<Sync.Messaging.Messages.Response.GetLock>(new Sync.Messaging.Messages.Request.GetLock(pWorkspaceName, pPath));
				vTask.Wait();

				if ((vTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) && vTask.Result.Status == Messaging.Enum.ResponseCode.OK)
				{
					var vLock = vTask.Result.Lock;
					LockManager.Instance.Lock(vLock.WorkspaceName, vLock.Email, vPath,
						System.IO.Directory.Exists(vPath.Absolute) ? IO.NodeType.Directory : IO.NodeType.File,
						(long)vLock.Expiry, vLock.LocationID);
				}
				else
				{
					throw new Exception((vTask.Result != null) ? vTask.Result.Status.ToString() : "Request Failed");
				}
			}
			catch (Exception ex)
			{
				log.Error("Was unable to fetch the locks for " + pWorkspaceName + "://" + pPath + ": " + ex.Message);
			}
		}

		private void WorkspaceUpdater_UnLockReceived(object sender, WorkspaceUpdated e)
		{
			UnLock(e.WorkspaceName, e.Path, e.LocationID);
		}

		private void WorkspaceUpdater_LockReceived(object sender, WorkspaceUpdated e)
		{
			Lock(e.WorkspaceName, e.Path);
		}

		/// <summary>
		/// Uses the same lookups as GetPath but returns a plain string joined with Path.Combine
		/// instead of an IPath.
		/// </summary>
		private string GetFullPath(string pWorkspaceName, string pRelativePath)
		{
			var vWorkspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
			if (vWorkspace == null) throw new Exception("Unable to find Workspace for " + pWorkspaceName);

			var vLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(vWorkspace);
			if (vLocalReplica == null) throw new Exception("Unable to find LocalReplica for " + pWorkspaceName);

			return System.IO.Path.Combine(vLocalReplica.CurrentPath, pRelativePath);
		}

		/// <summary>
		/// Throws when either the workspace or its local replica cannot be found. Callers rely on
		/// their own catch blocks to turn that into a logged error.
		/// </summary>
		private IO.Path.IPath GetPath(string pWorkspaceName, string pRelativePath)
		{
			var vWorkspace = WorkspaceFactory.getInstance().getByName(pWorkspaceName);
			if (vWorkspace == null) throw new Exception("Unable to find Workspace for " + pWorkspaceName);

			var vLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(vWorkspace);
			if (vLocalReplica == null) throw new Exception("Unable to find LocalReplica for " + pWorkspaceName);

			//Rootless path because we query the server for stuff, but with a ReplicaRoot (to create, lock, and unlock in server locks)
			return IO.Path.GlobalPathFactory.GetRootless().CreateFromRelativePath(vLocalReplica.CurrentPath, pRelativePath);
		}

	}
}
