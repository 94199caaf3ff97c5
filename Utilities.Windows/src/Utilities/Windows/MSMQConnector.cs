/*
 * Owns a private MSMQ queue for the current user and turns messages labelled Context into
 * ipcContextEvent events. The constructor creates the queue if it is missing, empties it and
 * starts one asynchronous receive. Each completion handles the message and starts the next
 * receive, so receiving goes on for the object's lifetime. If setup fails, IsActive stays false
 * and the object runs without a queue. Dispose deletes the queue only when IsActive is true.
 */
using Logging;
using ShellExtension.Data;
using System;
using System.Messaging;
using System.Xml;
using System.Xml.Serialization;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class MSMQConnector : IDisposable
    {
        private readonly MessageQueue _queue;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(MSMQConnector));

        public bool IsActive { get; private set; }
        public event EventHandler<ContextEventArguments> ipcContextEvent;

        public MSMQConnector(string name)
        {
            // "." means the local machine; for name ShellCtx and user ann, the path is
            // .\Private$\ShellCtx-ann, so each user gets a separate queue.
            string actualQueueName = string.Format(@".\Private$\{0}-{1}", name, Environment.UserName);

            try
            {
                if (!MessageQueue.Exists(actualQueueName))
                {
                    MessageQueue.Create(actualQueueName);
                }

                _queue = new MessageQueue(actualQueueName);
                // Purge drops messages left from an earlier run before receiving starts.
                _queue.Purge();
                _queue.ReceiveCompleted += _queue_ReceiveCompleted;
                _queue.BeginReceive();

                IsActive = true;
            }
            catch (Exception exc)
            {
                log.Error("Failed to initialise the MSMQ, will \"work\" without");
                log.Error("", exc);
                IsActive = false;
            }
        }

        private void _queue_ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            // Messages with any other label are skipped, but they are still completed below, so
            // receiving continues.
            if (e.Message.Label == "Context")
            {
                ContextEventMessage m = null;
                try
                {
                    // The body is XML for ContextEventMessage. DTD declarations are ignored and no
                    // external resources are resolved while reading it.
                    XmlSerializer ser = new XmlSerializer(typeof(ContextEventMessage));
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    m = ser.Deserialize(XmlReader.Create(e.Message.BodyStream, settings)) as ContextEventMessage;
                }
                catch (Exception exc)
                {
                    log.Error("Failed to read a Context message", exc);
                }
                if (m != null)
                {
                    OnContextmessageReceived(m);
                }
            }

            // EndReceive must come before the next BeginReceive; a body that cannot be read is
            // logged and dropped, and receiving continues.
            _queue.EndReceive(e.AsyncResult);
            _queue.BeginReceive();
        }

        private void OnContextmessageReceived(ContextEventMessage message)
        {
            // The event is raised from the ReceiveCompleted callback; if no handler is attached,
            // the message is dropped.
            if (ipcContextEvent != null)
            {
                ipcContextEvent(this,
                                new ContextEventArguments
                                    {
                                        ID = message.ID,
                                        Type = message.Type,
                                        Path = message.Path,
                                        Response = message.Response
                                    });
            }
        }

        public void Dispose()
        {
            try
            {
                if ((_queue != null))
                {
                    string path = _queue.Path;
                    // A queue whose setup failed is neither disposed nor deleted, and any
                    // exception during deletion is swallowed, so Dispose does not throw.
                    if (IsActive)
                    {
                        _queue.Dispose();
                        MessageQueue.Delete(path);
                    }
                }
            }
            catch
            {
                //Ignore
            }
        }
    }
}
