/*
 * Opens the named queue once, creating it first if needed, and posts each ContextEventMessage to
 * it with the label "Context", which is the label ReaderQueue filters on. Creation errors are
 * logged rather than thrown.
 */
using ShellExtension.Data;
using ShellExtension.Logger;
using System;
using System.Messaging;
using System.Xml.Serialization;

namespace ShellExtension.Base.Communication
{
    public class SenderQueue
    {
        private MessageQueue _objQueue;

        public SenderQueue(String pName)
        {
            try
            {
                if (!MessageQueue.Exists(pName))
                {
                    MessageQueue.Create(pName);
                }

                _objQueue = new MessageQueue(pName);
            }
            catch (Exception ex)
            {
                BRABERIALog.log(ex.Message);
            }
        }

        public void Send(ContextEventMessage pMessage)
        {
            // The message's default formatter serializes the body as XML.
            _objQueue.Send(new System.Messaging.Message() { Body = pMessage }, "Context");
        }
    }
}
