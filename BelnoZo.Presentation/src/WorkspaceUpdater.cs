/*
 * Turns server workspace-update messages into local actions. Data updates schedule a sync through
 * Syncer. Lock and unlock messages are re-raised as the static LockReceived and UnLockReceived
 * events that LockUpdater listens to. The single instance subscribes to the message source when it
 * is created, and Clean removes that subscription.
 */
using System;
using Logging;
using BelnoZo.Business;
using Sync.Messaging.Enum;
using Sync.Messaging.Messages.Action.Event;
using Sync.Messaging.Messages.Events.Event;

namespace BelnoZo.Presentation {
	public class WorkspaceUpdater {

		#region Fields

		private readonly ILog log = LogManager.GetClassLogger(typeof(WorkspaceUpdater));

		private static WorkspaceUpdater _objWorkspaceUpdater = null;
		private static readonly Object _syncRoot = new Object();

		#endregion

		#region Constructors

		private WorkspaceUpdater()
		{
			SyncLib.Messaging.Messages.Action.Event.WorkspaceUpdated.OnWorkspaceUpdated += OnWorkspace_Updated;
		}

		#endregion

		#region Singleton

		/// <summary>
		/// Double-checked locking keeps two threads from both constructing an instance and
		/// subscribing twice.
		/// </summary>
		public static WorkspaceUpdater GetInstance()
		{
			if (_objWorkspaceUpdater == null)
			{
				lock (_syncRoot)
				{
					if (_objWorkspaceUpdater == null)
					{
						_objWorkspaceUpdater = new WorkspaceUpdater();
					}
				}
			}

			return _objWorkspaceUpdater;
		}

		#endregion

		#region Events

		/// <summary>
		/// Static, so handlers can attach without holding the instance. Nothing is raised until
		/// GetInstance has created it and it receives messages.
		/// </summary>
		internal static event EventHandler<Sync.Messaging.Messages.Events.Event.WorkspaceUpdated> LockReceived;
		internal static event EventHandler<Sync.Messaging.Messages.Events.Event.WorkspaceUpdated> UnLockReceived;

		#endregion

        public void Clean()
        {
            SyncLib.Messaging.Messages.Action.Event.WorkspaceUpdated.OnWorkspaceUpdated -= OnWorkspace_Updated;
        }

		#region Private methods

		private void OnWorkspace_Updated(object sender, WorkspaceUpdatedEventArgs e)
		{
			// Messages for unknown or disconnected workspaces are dropped, and update types other
			// than the three handled below are ignored.
			var vWorkspace = WorkspaceFactory.getInstance().getByName(e.Message.WorkspaceName);
			//do not process updates when not connected.
			if (vWorkspace != null && vWorkspace.ConnectStatus == WorkspaceConnectState.CONNECTED)
            {
                switch (e.Message.UpdatedType)
                {
                    case WorkspaceUpdatedType.DataUpdated:
                        log.Info(string.Format("WorkspaceUpdated event received for {0}: schedule Sync", vWorkspace.Label));
                        Syncer.sync(vWorkspace);
                        break;

                    case WorkspaceUpdatedType.Lock:
                        LockReceived?.Invoke(this, e.Message);
                        break;

                    case WorkspaceUpdatedType.UnLock:
                        UnLockReceived?.Invoke(this, e.Message);
                        break;
                }
            }
        }
		#endregion
	}
}
