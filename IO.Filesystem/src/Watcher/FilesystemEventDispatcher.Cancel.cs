namespace IO.filesystem.Watcher
{
    using DaldeNor;
    using System;

    /// <seealso cref="DaldeNor.Cancellable" />
    public partial class FilesystemEventDispatcher
    {
        /// <summary>
        /// Performs an action that must exectued when canceling an operation. This function is automaticly called when <see cref="!:Cancel()" />
        /// is called on the Cancellable object.
        /// </summary>
        /// <remarks>
        /// You must call confirmcancel.Confirm() when the cancel operation is done!
        /// </remarks>
        /// <param name="confirmCancel">We need to call Confirm() on this object when the action has completed.</param>
        /// <param name="info"></param>
        protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
        {
            try
            {
                // The handler is hooked before flushing so a flush that finishes at once is still
                // caught. Clearing confirmCancel makes later Flushed events skip Confirm, because
                // this handler is never removed.
                pathsDelay.Flushed += (o, e) =>
                {
                    confirmCancel?.Confirm();
                    confirmCancel = null;
                };
                Flush();
            }
            catch (Exception)
            {
                // Confirm first so the cancel does not hang, then rethrow to the caller.
                confirmCancel.Confirm();
                throw;
            }
        }
    }
}
