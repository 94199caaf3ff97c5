using SyncLib.IO;
using SyncLib.Syncing;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Utilities
{

    /// <summary>
    /// Manages writing binary data to a file.
    /// </summary>
    public sealed class AsyncReplicaFileWriter : AsyncFileWriter, IAsyncReplicaFileWriter
    {

        private CancellationTokenSource _TakeBlockCancelationSource;
        private AsyncFileWriter.AsyncBlock _CurrentBlock = null;

        /// <summary>
        /// Handles the event that is triggered when a block has been successfully written to a temporary file.
        /// </summary>
        public override event EventHandler<AsyncWriteSucceedEventArgs> WriteCompleted
        {
            add { base.WriteCompleted += value; }
            remove { base.WriteCompleted -= value; }
        }

        /// <summary>
        /// Handles the event that is triggered if the Write method fails.
        /// </summary>
        public override event EventHandler<AsyncWriteFailedEventArgs> WriteFailed
        {
            add { base.WriteFailed += value; }
            remove { base.WriteFailed -= value; }
        }

        /// <summary>
        /// Handles the event that is triggered if the Write method is cancelled.
        /// </summary>
        public override event EventHandler<AsyncCancelledEventArgs> WriteCancelled
        {
            add { base.WriteCancelled += value; }
            remove { base.WriteCancelled -= value; }
        }

        /// <summary>
        /// Holds at most 3 queued blocks, so Write blocks the caller until the background task has
        /// drained the queue.
        /// </summary>
        private BlockingCollection<AsyncFileWriter.AsyncBlock> _Blocks = new BlockingCollection<AsyncFileWriter.AsyncBlock>(new ConcurrentQueue<AsyncBlock>(), 3);

        /// <summary>
        /// Instantiates an AsyncFileWriter instance.
        /// </summary>
        /// <param name="pPath">The path of the file to write to.</param>
        /// <param name="pCancellationTokens">The cancellation tokens used to cancel the operation.</param>
        public AsyncReplicaFileWriter(string pPath, IFileNode pNode, System.Collections.Generic.List<CancellationToken> pCancellationTokens) : base(pPath, pNode, pCancellationTokens)
        {
            // Linked to every caller token, so cancelling any of them also ends a blocked Take;
            // completion, failure and cancellation cancel it too.
            _TakeBlockCancelationSource = CancellationTokenSource.CreateLinkedTokenSource(pCancellationTokens.ToArray());
        }

        protected override void RaiseWriteCompleted(object o, AsyncWriteSucceedEventArgs e)
        {
            base.RaiseWriteCompleted(o,e);

             // Cancel after notifying the observers so that a Take still waiting on the queue
             // returns and the loop can end.
             _TakeBlockCancelationSource.Cancel();
            _CurrentBlock = null;
        }

        protected override void RaiseWriteFailed(object o, AsyncWriteFailedEventArgs e)
        {
            base.RaiseWriteFailed(o,e);

            _TakeBlockCancelationSource.Cancel();
            _CurrentBlock = null;
        }

        protected override void RaiseWriteCancelled(object o, AsyncCancelledEventArgs e)
        {
            base.RaiseWriteCancelled(o,e);

            _TakeBlockCancelationSource.Cancel();
            _CurrentBlock = null;
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        public override void Open()
        {
            try
            {
                if (_FStream == null)
                {
                    // An existing file is cut back to the current Size so no older bytes remain;
                    // WriteBlock places each block by the current Size.
                    _FStream = new FileStream(_Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                    _FStream.SetLength(this.Size);
                    File.SetAttributes(_Path, FileAttributes.Hidden);
                }
            }
            catch (Exception ex)
            {
                // A failed open is reported but the write loop below still starts; with no stream,
                // WriteBlock skips the file calls.
                this.RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, ex));
            }

            // Writes the queued blocks to the underlying file.
            Task.Run(() =>
            {
                while (this.CanWrite())
                {
                    // When a block has no data and the "RequestStop" method was called, break out of  while loop.
                    if ((_ExitOnEmpty && (_Blocks.Count == 0)) || ((_CurrentBlock != null) && (_CurrentBlock is FinalAsyncBlock)))
                    {
                        _CurrentBlock = null;
                        RaiseWriteCompleted(this, new AsyncWriteSucceedEventArgs(_Path, _Node));
                        return;
                    }

                    try
                    {
                        // When Take is cancelled, the loop ends without writing any block.
                        _CurrentBlock = _Blocks.Take((_TakeBlockCancelationSource.Token));
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }

                    this.WriteBlock(_CurrentBlock);
                }

                // Informs the observers that the writing operation has been cancelled.
                if ((this.CancelationTriggered && !_Cancelled) || this.IsDisposedTooSoon)
                {
                    AsyncCancelledEventArgs e = new AsyncCancelledEventArgs(_Path, _Node, "Write Was Canceled by source [" + this.CancelationTriggered + "] by dispose [" + this.IsDisposedTooSoon + "] by ");
                    this.RaiseWriteCancelled(this, e);
                }
            });
        }

        /// <summary>
        /// Writes the binary contents of a buffer to a file.
        /// </summary>
        /// <param name="startPos">The file startPos to write to.</param>
        /// <param name="endPos">The file endPos of the buffer.</param>
        /// <param name="buffer">The binary buffer containing the file's data.</param>
        public void Write(long pStartPos, long pEndPos, byte[] buffer)
        {
            _Completed = false;
            if (_FStream == null)
            {
                this.Open();
            }

            AsyncBlock block;
            // A block ending exactly at TotalSize is marked final, which makes the loop finish
            // after writing it.
            if (pEndPos == this.TotalSize)
            {
                block = new FinalAsyncBlock
                {
                    StatPos = pStartPos,
                    EndPos = pEndPos,
                    Buffer = buffer
                };
            }
            else
            {
                block = new AsyncBlock
                {
                    StatPos = pStartPos,
                    EndPos = pEndPos,
                    Buffer = buffer
                };
            }

            // Blocks while the queue already holds 3 blocks.
            _Blocks.Add(block);
        }

        private void WriteBlock(AsyncFileWriter.AsyncBlock block)
        {
            try
            {
                // Blocks are written one after another at the running Size, not at StatPos; for
                // example two 4096-byte blocks go to offsets 0 and 4096, whatever their stated
                // positions.
                if (_FStream != null)
                    _FStream.Position = this.Size;

                _FStream?.Write(block.Buffer, 0, block.Buffer.Length);
                _FStream?.Flush();

                // Progress reports the block's end position in the whole file, not the number of
                // bytes in this block.
                SyncProgressDelegator.Instance.SendProgressToHandler(SyncDataDirection.Download, _Node.Path.Relative, block.EndPos);
                this.Size += block.Buffer.Length;

                // Completion is decided by the byte count alone; any overshoot past TotalSize is
                // reported as a size mismatch.
                if (this.Size == this.TotalSize)
                {
                    RaiseWriteCompleted(this, new AsyncWriteSucceedEventArgs(_Path, _Node));
                }
                else if (this.Size > this.TotalSize)
                {
                    RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, new Exception("File sizes mismatch")));
                }
            }
            catch (Exception ex)
            {
                RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, ex));
            }
            finally
            {
                block = null;
            }
        }

    }
}
