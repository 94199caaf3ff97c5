/*
 * Sends context event messages to MSMQ queues named by the caller. It keeps one MSMQSenderQueue
 * per name in a dictionary, so each queue is opened once and reused by later sends.
 */
using System.Collections.Generic;
using System.Messaging;

using Utilities.Windows.ShellExt;
using ShellExtension.Data;

using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class ShellExtensionsControl : IShellExtensionsControl
    {
        Dictionary<string, MSMQSenderQueue> _dicSenderQueues = new Dictionary<string, MSMQSenderQueue>();

		public string GetOverlayIdentiefier()
		{
			return "";
		}

		public void NotifNewFileserver()
		{
			
		}

		public void SendStatus(string path, Status status)
		{

		}

		public void StartOverlay()
		{
			
		}

		public void StopOverlay()
		{
			
		}

		public void SendPaths(string[] paths)
		{
			
		}

		public void SendSettings(ShellSetting[] settings)
		{
			
		}

        /// <summary>
        /// The first request for a name constructs the sender, which may create the queue. If that
        /// throws, nothing is cached, so a later call tries again.
        /// </summary>
        private MSMQSenderQueue GetSenderQueue(string pName)
        {
            if (!_dicSenderQueues.ContainsKey(pName))
            {
                _dicSenderQueues.Add(pName, new MSMQSenderQueue(pName));
            }
            return _dicSenderQueues[pName];
        }

        public void Send(string pQueue, ContextEventMessage pMessage)
        {
            GetSenderQueue(pQueue).Send(pMessage);
        }
    }
}
