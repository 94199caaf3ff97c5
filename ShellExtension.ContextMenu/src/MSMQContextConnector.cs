/*
 * Sends context events to a per-user private MSMQ queue and creates the queue if it does not
 * exist.
 */
using System;
using System.Messaging;
using BelnoZo.Branding;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.ContextMenu {
	public class MSMQContextConnector {
		private readonly MessageQueue _queue;

		public MSMQContextConnector() {
			var appMutexName = $@"{BrandSettings.AppWndHandle}.WndMsgForm".Replace(" ", "");

			// The queue name is the window-handle brand name plus .WndMsgForm with spaces removed,
			// followed by the user name, so each user gets a separate queue.
			var queuePath = $@".\Private$\{appMutexName}-{Environment.UserName}";
			try {
				if (!MessageQueue.Exists(queuePath))
					MessageQueue.Create(queuePath);

				_queue = new MessageQueue(queuePath);

				IsActive = true;
			}
			catch (Exception e) {
				BRABERIALog.log(e);
				IsActive = false;
			}
		}

		public void SendContextEvent(ContextEventType eventType, string path) {
			if (IsActive) {
				using (var msg = new Message
				{
					Body = new ContextEventMessage
					{
						Type = eventType,
						Path = path
					}
				}) {
					// The body carries the event type and path, and the message label is Context.
					_queue.Send(msg, "Context");
				}
			}
		}

		public bool IsActive { get; private set; }
	}
}
