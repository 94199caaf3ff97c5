/*
 * Abstract unit of work tied to a SyncClient, with a new Guid ID for each instance. Run calls
 * Start synchronously and then raises complete, so if Start throws, complete is never raised.
 */
using Messaging.Client;
using System;

namespace Messaging.Tasks
{
    public abstract class BaseTask
    {
        public abstract void Start();

        public event EventHandler complete;

        public Guid ID { get; set; }
        protected SyncClient Client { get; set; }

        public BaseTask(SyncClient pClient)
        {
            ID = Guid.NewGuid();

            this.Client = pClient;
        }

        public void Run()
        {
            Start();
            complete?.Invoke(this, new EventArgs());
        }
    }
}
