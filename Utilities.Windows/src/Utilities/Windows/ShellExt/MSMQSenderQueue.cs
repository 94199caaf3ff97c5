/*
 * Wraps one named MSMQ queue, creating it at construction if absent, and sends messages labelled
 * Context.
 */
using System;
using System.Messaging;
using ShellExtension.Data;

namespace Utilities.Windows.ShellExt
{
    public class MSMQSenderQueue
    {

        MessageQueue _queue;

        public MSMQSenderQueue(string pName)
        {

            try
            {
                if (!MessageQueue.Exists(pName))
                {
                    MessageQueue.Create(pName);
                }

                _queue = new MessageQueue(pName);
            }
            catch (Exception )
            {
                // A failure in checking, creating or opening the queue is rethrown, leaving no
                // instance.
                throw;
            }

        }


        public void Send(ContextEventMessage pMessage)
        {            
            _queue.Send(new Message() {Body =  pMessage}, "Context");
        }
    }
}
