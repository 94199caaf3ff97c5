using System;
using System.Threading.Tasks;

namespace Sync.Utilities
{
    /// <summary>
    /// The interface for the base class to the <em>IAsyncReplicaFileWriter</em> and
    /// the <em>IAsyncStreamFileWriter</em>.
    /// </summary>
    public interface IAsyncFileWriter : IDisposable
    {
        /// <summary>
        /// Size and TotalSize are plain settable properties; this contract sets no rule linking
        /// them, such as Size never exceeding TotalSize.
        /// </summary>
        long Size { get; set; }
        long TotalSize { get; set; }

        /// <summary>
        /// Raised by the <em>IAsyncFileWriter</em> when the file has completely been written to
        /// the disk.
        /// </summary>
        event EventHandler<AsyncWriteEventArgs> WriteCompleted;

        /// <summary>
        /// Raised by the <em>IAsyncFileWriter</em> when an error occurs when writing to the disk.
        /// This can be any of the exceptions thrown by the <em>System.IO.FileStream.WriteAsync</em> method.
        /// </summary>
        event EventHandler<AsyncWriteFailedEventArgs> WriteFailed;

        /// <summary>
        /// Raised by the <em>IAsyncFileWriter</em> when the operation is cancelled, see 
        /// <em>IAsyncFileWriter.IsCanceled</em>.
        /// </summary>
        event EventHandler<AsyncCancelledEventArgs> WriteCancelled;

        /// <summary>
        /// Raised whenever the <em>Close</em> method is called, regardless of wether the  
        /// operation is completed or not.
        /// </summary>
        event EventHandler<AsyncWriteEventArgs> Closed;

        /// <summary>
        /// Returns true if the operation is cancelled.
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// Returns true if the object has been disposed.
        /// </summary>
        bool Disposed { get; }

        /// <summary>
        /// If we had a graceful disposal, then this object describes the circumstance under which
        /// the operation finished. The first item is a boolean describing wether the object was
        /// disposed gracefully, and the second item describes a possible exception, also see
        /// <em>AsyncWriteDisposeException</em>.
        /// </summary>
        Tuple<bool, AsyncWriteDisposeException> GracefullyDisposed { get; }

        /// <summary>
        /// Closes the file.
        /// </summary>
        void Close();

        /// <summary>
        /// Opens the output file.
        /// </summary>
        void Open();

        /// <summary>
        /// Waits for the file to be completely downloaded and saved to disk prior to returning
        /// control back to the caller. In a case where an output stream is also specified, this
        /// method is the only way to guarantee that the contents of the output stream will be
        /// equal to the file that is to be written. If this method is not called, then it is
        /// possible that there are still pending writes in the background that have not finished
        /// when the call returns.
        /// </summary>
        /// <returns></returns>
        Task WaitForCompletion();
    }
}
