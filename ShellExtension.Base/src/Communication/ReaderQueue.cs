/*
 * Listens on a message queue for replies and raises an event for each one. The constructor creates
 * the queue if needed, empties it and starts an asynchronous receive. Each completion deserializes
 * a message labelled "Context" into a ContextEventMessage, raises MessageReceived, then starts the
 * next receive.
 */
using ShellExtension.Data;
using ShellExtension.Logger;
using System;
using System.Messaging;
using System.Xml.Serialization;

namespace ShellExtension.Base.Communication
{
    public class ReaderQueue
    {
        public event EventHandler<ContextEventMessage> MessageReceived;
        private readonly XmlSerializer _objXmlSerializer;
        private readonly MessageQueue _objQueue;
        public ReaderQueue(String pName)
        {
            this._objXmlSerializer = new XmlSerializer(typeof(ContextEventMessage));
            try
            {
                if (!MessageQueue.Exists(pName))
                {
                    MessageQueue.Create(pName);
                }

                this._objQueue = new MessageQueue(pName);
                // Purging discards any messages already in the queue, so only replies sent after
                // startup are delivered.
                this._objQueue.Purge();
                this._objQueue.ReceiveCompleted += this._queue_ReceiveCompleted;
                this._objQueue.BeginReceive();
            }
            catch (Exception ex)
            {
                BRABERIALog.log(ex.Message);
            }
        }

        private void _queue_ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            // Messages with any other label are taken off the queue without being raised.
            if (e.Message.Label == "Context")
            {
                var context = this._objXmlSerializer.Deserialize(e.Message.BodyStream) as ContextEventMessage;
                if (context != null)
                {
                    this.MessageReceived?.Invoke(this, context);
                }
            }
            this._objQueue.EndReceive(e.AsyncResult);
            this._objQueue.BeginReceive();
        }
    }
}
