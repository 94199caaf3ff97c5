namespace IO.filesystem.Watcher
{
    using System;
    using DaldeNor;

    /// <seealso cref="System.IDisposable" />
    public partial class FilesystemEventDispatcher
    {
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls, including the finalizer after an explicit Dispose, do nothing.
            if (disposed)
            {
                return;
            }

            // Handlers and the queue are only touched when disposing, since they may already be
            // finalized when run from the finalizer.
            if (disposing)
            {
                Unsubscribe();
                pathsDelay.Dispose();
            }
            disposed = true;
            base.Dispose(disposing);
        }
    }
}
