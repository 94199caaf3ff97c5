/*
 * Pairs outgoing requests with incoming replies over two per-user private queues. Request gives a
 * request an ID if it has none, registers it by that ID and sends it. The reader's event removes
 * the matching entry and hands it the reply, which releases the waiting Send. The entry is removed
 * again after Send returns, so requests that timed out do not stay registered.
 */
using ShellExtension.Data;
using System;
using System.Collections.Concurrent;

namespace ShellExtension.Base.Communication
{
    public class RequestManager
    {
        private static RequestManager _objManager;
        private readonly ConcurrentDictionary<string, Request> Requests = new ConcurrentDictionary<string, Request>();
        private readonly SenderQueue _objSender;
        private readonly ReaderQueue _objReader;

        public static RequestManager GetInstance()
        {
            if (_objManager == null)
                _objManager = new RequestManager();
            return _objManager;
        }

        public RequestManager()
        {
            // Spaces are stripped from the window handle name to build both queue names; replies
            // arrive on the one with the ".Receiver" suffix.
            var handle = $"{BelnoZo.Branding.BrandSettings.AppWndHandle}.WndMsgForm".Replace(" ", "");
            _objReader = new(@$".\Private$\{handle}-{Environment.UserName}.Receiver");
            _objSender = new(@$".\Private$\{handle}-{Environment.UserName}");

            _objReader.MessageReceived += this._objReader_MessageReceived;
        }

        public ContextEventMessage Request(Request pRequest)
        {
            if (string.IsNullOrEmpty(pRequest.ID))
            {
                pRequest.ID = Guid.NewGuid().ToString();
            }
            // A request whose ID is already pending is not sent and gets null.
            if (Requests.TryAdd(pRequest.ID, pRequest))
            {
                var result = pRequest.Send(_objSender);
                Requests.TryRemove(pRequest.ID, out _);
                return result;
            }
            return null;
        }

        public void Notify(Request pRequest)
        {
            pRequest.Notify(_objSender);
        }

        private void PRequest_RequestEnded(object sender, Request e)
        {
            Requests.TryRemove(e.ID, out var _);
        }

        #region Event Handlers
        /// <summary>
        /// A message has been posted into the reader queue: complete the pending request with the same ID.
        /// </summary>
        private void _objReader_MessageReceived(object sender, ContextEventMessage e)
        {
            //Process possible response
            if (Requests.TryRemove(e.ID, out var pRequest))
            {
                // A reply whose ID has no pending entry, for example after a timeout, is dropped.
                pRequest.SetResponse(e);
            }
        }
        #endregion
    }
}
