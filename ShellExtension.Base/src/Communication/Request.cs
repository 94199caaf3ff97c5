/*
 * Wraps one outgoing message and waits for its reply: Send posts the message and blocks until
 * SetResponse signals the event or about one second passes, while Notify posts without waiting.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ShellExtension.Base.Communication
{
    public class Request
    {
        private readonly Data.ContextEventMessage Message;
        public Data.ContextEventMessage Response { get; private set; }

        /// <summary>
        /// The ID lives on the message itself, so the reply that carries it can be matched back to
        /// this request.
        /// </summary>
        public string ID { get => Message.ID; set => Message.ID = value; }

        private readonly ManualResetEvent ResponseWaiter = new ManualResetEvent(false);

        public Request(Data.ContextEventMessage pMessage)
        {
            Message = pMessage;
        }

        public void Notify(SenderQueue pSender)
        {
            pSender.Send(Message);
        }

        public Data.ContextEventMessage Send(SenderQueue pSender)
        {
            // Try wait 1 second
            Task.Run(() =>
            {
                pSender.Send(Message);
                ResponseWaiter.WaitOne(1000);
            }).Wait(1000);
            // Response stays null when no reply arrived in time.
            return Response;
        }

        public void SetResponse(Data.ContextEventMessage pMessage)
        {
            Response = pMessage;
            ResponseWaiter.Set();
        }
    }
}
