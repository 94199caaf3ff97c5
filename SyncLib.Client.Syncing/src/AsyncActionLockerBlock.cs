/*
 * Gate for one tracked action: Wait blocks on an auto-reset event until LiftWait signals it. An
 * action that needs no slot starts signaled, so its first Wait returns at once.
 */
using System;
using System.Threading;
using DaldeNor;

namespace SyncLib.Client.Syncing
{
    public class AsyncActionLockerBlock: IIdentifiable
    {
        public Guid UniqueId { get; private set; }
        private bool _lockHandler;
        private AutoResetEvent _autoResetEvent;
        public AsyncActionLockerBlock(Guid guid, bool lockHandler)
        {
            this.UniqueId = guid;
            _lockHandler = lockHandler;
            _autoResetEvent = new AutoResetEvent(!_lockHandler);
        }

        public void Wait()
        {
            _autoResetEvent.WaitOne();
        }
        public void LiftWait()
        {
            _lockHandler = false;
            _autoResetEvent.Set();
        }
    }
}
