/*
 * Sends one request to a sync client and waits for the matching response. A client disconnect or a
 * cancellation is turned into a response built by MessageFactory. The reply, disconnect and cancel
 * paths share one TaskCompletionSource, and whichever calls TrySetResult first decides the
 * outcome, so each instance handles a single exchange. Request and subscribe senders attach to the
 * client's Disconnected event when they are constructed. Notification and event senders do not
 * attach, and Notify sends without waiting for a reply.
 */
using Logging;
using DaldeNor;
using Messaging.Client;
using Messaging.Response;
using Messaging.Request;
using Messaging.Subscribe;
using Messaging.Notification;
using Messaging.Event;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Messaging
{
    public class MessageSender : IMessageSender
    {
        private static readonly ILog Log = LogManager.GetClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both flags can end up true. SendAsync checks this one first, so a disconnect outranks a
        /// cancellation.
        /// </summary>
        private bool _blnConnectionFailed = false;
        private bool _blnCancelled = false;

        private readonly TaskCompletionSource<IResponseMessage> responseAwaiter = new TaskCompletionSource<IResponseMessage>();

        private RequestMessage _objRequest;
        private ISyncClient _objClient;
        private DateTime StartTime;

        #region Getter/Setter

        private ISyncClient Client
        {
            get { return this._objClient; }
            set { this._objClient = value; }
        }

        private RequestMessage Request
        {
            get { return this._objRequest; }
            set { this._objRequest = value; }
        }

        #endregion

        #region Constructor
        public MessageSender(ISyncClient pClient, Messaging.Request.RequestMessage pMessage)
        {
            this.Client = pClient;
            this.Request = pMessage;

            this.Client.Disconnected += _objClient_Disconnected;
        }

        public MessageSender(ISyncClient pClient, Messaging.Subscribe.SubscribeMessage pMessage)
        {
            this.Client = pClient;
            this.Request = pMessage;

            this.Client.Disconnected += _objClient_Disconnected;
        }

        public MessageSender(ISyncClient pClient, Messaging.Notification.NotificationMessage pMessage)
        {
            this.Client = pClient;
            this.Request = pMessage;
        }

        public MessageSender(ISyncClient pClient, Messaging.Event.EventMessage pMessage)
        {
            this.Client = pClient;
            this.Request = pMessage;
        }
        #endregion

        /// <summary>
        /// Unsubscribes first so that later disconnects of the same client leave this sender alone.
        /// It then completes the awaiter with null, which SendAsync replaces with a Disconnect
        /// response.
        /// </summary>
        private void _objClient_Disconnected(ISyncClient pClient)
        {
            pClient.Disconnected -= _objClient_Disconnected;
            _blnConnectionFailed = true;

            this.responseAwaiter.TrySetResult(null);
        }

        public void SetResponse(IResponseMessage pMessage)
        {
            // Responses whose ID differs from the request's are ignored. A matching response that
            // arrives after the awaiter has completed has no effect.
            if (pMessage.ID.Equals(this.Request.ID))
                this.responseAwaiter.TrySetResult(pMessage);
        }

        public void Notify()
        {
            Log.Debug(string.Format("Sending notification {0} to Client {1}", this.Request.Name, this.Client.ID));
            this.Client.Send(this.Request);
        }

        private async Task<IResponseMessage> SendAsync(CancellationTokenRegistration cancelRegistration)
        {
            Log.Debug(string.Format("Sending request {0} with id {1} to Client {2}", this.Request.Name, this.Request.ID, this.Client.ID));
            // The elapsed time covers everything up to completion of the awaiter, including a
            // completion caused by a disconnect or a cancellation.
            StartTime = DateTime.Now;
            this.Client.Send(this.Request);

            IResponseMessage lobjResponse = await this.responseAwaiter.Task;
            // Detaching here stops the client's event from holding a reference to this sender once
            // the exchange is over.
            this.Client.Disconnected -= _objClient_Disconnected;
            cancelRegistration.Dispose();

            TimeSpan span = DateTime.Now - StartTime;
            string strDesc = $"{Request.Name}({Request.ID})";
            // Formats as hh:mm:ss.fff; for example, 1.5 seconds gives 00:00:01.500. Hours is the
            // 0–23 component, so whole days are not shown.
            string strTime = span.Hours.ToString().PadLeft(2, '0') + ':'
                + span.Minutes.ToString().PadLeft(2, '0') + ':'
                + span.Seconds.ToString().PadLeft(2, '0') + '.'
                + span.Milliseconds.ToString().PadLeft(3, '0');
            Log.Debug($"Response received for {strDesc} took {strTime}");

            // A null result from a disconnect or a cancellation is replaced here; a real response
            // is returned unchanged.
            if (_blnConnectionFailed)
            {
                Log.Error(string.Format("The {0} message with id {1} failed: SyncClient disconnected.", this.Request.Name, this.Request.ID));
                return MessageFactory.GetResponseMessage(this.Request, Enum.ResponseCode.Disconnect);
            }
            else if (_blnCancelled)
            {
                Log.Info(string.Format("The {0} message with id {1} failed: the sync has been cancelled.", this.Request.Name, this.Request.ID));
                return MessageFactory.GetResponseMessage(this.Request, Enum.ResponseCode.Cancelled);
            }

            return lobjResponse;
        }

        public async Task<IResponseMessage> Send(CancellationToken cancellationToken = default)
        {
            // If the token is already cancelled, Register runs this callback immediately. The
            // request is still sent, but SendAsync then returns a Cancelled response at once.
            CancellationTokenRegistration lobjCancelRegistration = cancellationToken.Register(() =>
            {
                _blnCancelled = true;
                this.responseAwaiter.TrySetResult(null);
            });

            // SendAsync disposes this registration after its await, so the callback cannot fire
            // once the exchange has finished.
            Task<IResponseMessage> lobjTask = SendAsync(lobjCancelRegistration);
            return await TaskRunner.Instance.TrackAsyncTaskWithResult($"MessageSender_Send_[{Request.Name}]", lobjTask);
        }
    }
}
