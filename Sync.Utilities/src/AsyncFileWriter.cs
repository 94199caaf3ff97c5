/*
 * Provides the shared state and lifecycle for writers that put a file node's content on disk. That
 * state is a target byte count taken from the node, a running count of bytes written, outcome
 * flags, the caller's cancellation tokens, and a task settled by the first outcome. Subclasses
 * implement Open and the actual writing, and they report each outcome through the Raise methods,
 * which set a flag, settle that task and fire the matching event. WaitForCompletion awaits that
 * task. Dispose closes the file stream, records whether closing threw an IOException, and then
 * raises Closed so an owner can drop the writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IO;

namespace Sync.Utilities
{
    public abstract class AsyncFileWriter : IAsyncFileWriter
    {
        public long TotalSize { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Stays (false, null) until Dispose(true) runs, then becomes (true, null) after a clean
        /// close or (false, exception) when closing threw an IOException.
        /// </summary>
        public Tuple<bool, AsyncWriteDisposeException> GracefullyDisposed { get; protected set; } = new Tuple<bool, AsyncWriteDisposeException>(false, null);

        public bool Disposed { get; protected set; }
        public bool IsCanceled { get { return CancelationTriggered || _Cancelled; } }

        /// <summary>
        /// True when the writer was disposed before any completed, failed or cancelled outcome;
        /// subclasses report that case as a cancellation.
        /// </summary>
        protected bool IsDisposedTooSoon { get { return Disposed && !IsCanceled && !_Failed && !_Completed; } }

        /// <summary>
        /// Set by WaitForCompletion; the replica writer's loop checks it when it starts and
        /// completes at once if the queue is then empty.
        /// </summary>
        protected bool _ExitOnEmpty = false;
        /// <summary>
        /// Starts true, so CanWrite is false and WaitForCompletion returns at once until a subclass
        /// Write resets it to false.
        /// </summary>
        protected bool _Completed = true;
        protected bool _Cancelled = false;
        protected bool _Failed = false;

        protected bool CancelationTriggered { get { return _CancellationTokens.Any(s => s.IsCancellationRequested); } }

        protected FileStream _FStream;
        protected string _Path;
        protected readonly string workspaceName;
        protected IFileNode _Node;
        /// <summary>
        /// Settled by whichever Raise method runs first, with true for completion and false for
        /// failure or cancellation; TrySetResult makes later outcomes no-ops for awaiters.
        /// </summary>
        private readonly TaskCompletionSource<bool> completionAwaiter = new TaskCompletionSource<bool>();

        private List<CancellationToken> _CancellationTokens = new List<CancellationToken>();

        public virtual event EventHandler<AsyncWriteEventArgs> WriteCompleted;
        public virtual event EventHandler<AsyncWriteFailedEventArgs> WriteFailed;
        public virtual event EventHandler<AsyncCancelledEventArgs> WriteCancelled;
        public event EventHandler<AsyncWriteEventArgs> Closed;

        public AsyncFileWriter(string pWorkspaceName, string pPath, IFileNode pNode,
            List<CancellationToken> pCancellationTokens)
        {
            workspaceName = pWorkspaceName;
            _Path = pPath;
            TotalSize = pNode.Size;
            _Node = pNode;

            // Keeps the caller's list object itself, so tokens the caller adds to it later are
            // also checked by CancelationTriggered.
            _CancellationTokens = pCancellationTokens;
        }

        protected virtual void RaiseWriteCompleted(object o, AsyncWriteEventArgs e)
        {
            completionAwaiter?.TrySetResult(true);
            _Completed = true;
            WriteCompleted?.Invoke(o, e);
        }

        protected virtual void RaiseWriteFailed(object o, AsyncWriteFailedEventArgs e)
        {
            completionAwaiter?.TrySetResult(false);
            _Failed = true;
            WriteFailed?.Invoke(o, e);
        }

        protected virtual void RaiseWriteCancelled(object o, AsyncCancelledEventArgs e)
        {
            completionAwaiter?.TrySetResult(false);
            _Cancelled = true;
            WriteCancelled?.Invoke(o, e);
        }

        /// <summary>
        /// Returns at once if any outcome flag is already set; otherwise it sets _ExitOnEmpty and
        /// awaits the first outcome.
        /// </summary>
        public async Task WaitForCompletion()
        {
            if (!_Completed && !_Failed && !_Cancelled)
            {
                _ExitOnEmpty = true;
                await completionAwaiter.Task;
            }
        }

        public abstract void Open();

        public virtual void Close()
        {
            _FStream?.Flush();
            _FStream?.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once, because a second call returns early. Only an IOException from Close is
        /// caught; any other exception leaves Disposed false and skips Closed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(Disposed)
                return;

            if(disposing)
            {
                try
                {
                    Close();

                    _FStream = null;
                    GracefullyDisposed = new Tuple<bool, AsyncWriteDisposeException>(true, null);
                }
                catch(IOException ex)
                {
                    GracefullyDisposed = new Tuple<bool, AsyncWriteDisposeException>(false, new AsyncWriteDisposeException(ex));
                }

                // Raised even when closing failed, so listeners such as the factory still drop the
                // writer; GracefullyDisposed tells the two cases apart.
                Closed?.Invoke(this, new AsyncWriteEventArgs(_Path, _Node));
            }

            Disposed = true;
        }

        ~AsyncFileWriter()
        {
            // From the finalizer only the Disposed flag is set; the stream and the events are left
            // alone.
            Dispose(false);
        }

        protected bool CanWrite()
        {
            // Writing may proceed only while no outcome is set, the writer is not disposed and no
            // caller token has been cancelled.
            return !_Failed && !_Completed && !_Cancelled && !Disposed && !CancelationTriggered;
        }

        protected class AsyncBlock
        {
            public long StatPos;
            public long EndPos;
            public byte[] Buffer;
        }

        /// <summary>
        /// Marks the block whose end position equals the node's total size, so the replica writer's
        /// loop can finish as soon as it holds it.
        /// </summary>
        protected class FinalAsyncBlock : AsyncBlock
        {
            public readonly bool FinalBlock = true;
        }
    }

    public class AsyncWriteEventArgs : EventArgs
    {
        public IFileNode File { get; private set; }
        public string Path { get; private set; }

        public AsyncWriteEventArgs(string path, IFileNode node)
        {
            Path = path;
            File = node;
        }
    }

    public class AsyncWriteFailedEventArgs : AsyncWriteEventArgs
    {
        public Exception Reason { get; private set; }

        public AsyncWriteFailedEventArgs(string path, IFileNode node, Exception ex) : base(path, node)
        {
            Reason = ex;
        }
    }

    public class AsyncCancelledEventArgs : AsyncWriteEventArgs
    {
        public string Message { get; private set; }

        public AsyncCancelledEventArgs(string path, IFileNode node, string message) : base(path, node)
        {
            Message = message;
        }
    }
}
