/*
 * Writes a file from blocks handed to it in order, with a bounded channel between callers of Write
 * and one background loop started by Open. Open opens or creates the target, resumes after any
 * bytes already on disk, and starts the loop. The loop appends each block it reads at the current
 * Size, and the writer completes once Size reaches the node's total. A token source linked to the
 * caller's tokens stops both the loop and pending Write calls; it is also cancelled when the
 * writer fails or is cancelled. Close completes the channel so the loop can end.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using IO;

namespace Sync.Utilities
{
    public class AsyncReplicaFileWriter : AsyncFileWriter, IAsyncReplicaFileWriter
    {
        public override event EventHandler<AsyncWriteEventArgs> WriteCompleted
        {
            add { base.WriteCompleted += value; }
            remove { base.WriteCompleted -= value; }
        }

        public override event EventHandler<AsyncWriteFailedEventArgs> WriteFailed
        {
            add { base.WriteFailed += value; }
            remove { base.WriteFailed -= value; }
        }

        public override event EventHandler<AsyncCancelledEventArgs> WriteCancelled
        {
            add { base.WriteCancelled += value; }
            remove { base.WriteCancelled -= value; }
        }

        private readonly CancellationTokenSource _TakeBlockCancelationSource;
        protected AsyncBlock _CurrentBlock;
        private readonly Channel<AsyncBlock> _BlocksChannel;

        public AsyncReplicaFileWriter(string pWorkspaceName, string pPath, IFileNode pNode, System.Collections.Generic.List<CancellationToken> pCancellationTokens) : base(pWorkspaceName, pPath, pNode, pCancellationTokens)
        {
            // Because the source is linked, cancelling any caller token, or cancelling this source
            // itself on failure, stops both the channel reads and the channel writes.
            _TakeBlockCancelationSource = CancellationTokenSource.CreateLinkedTokenSource(pCancellationTokens.ToArray());
            // Holds at most three blocks; with the default full mode, Write awaits until the loop
            // takes one, which bounds the memory each writer uses.
            _BlocksChannel = Channel.CreateBounded<AsyncBlock>(3);
        }

        protected override void RaiseWriteCompleted(object o, AsyncWriteEventArgs e)
        {
            base.RaiseWriteCompleted(o, e);
            _CurrentBlock = null;
        }

        protected override void RaiseWriteFailed(object o, AsyncWriteFailedEventArgs e)
        {
            base.RaiseWriteFailed(o, e);
            _TakeBlockCancelationSource.Cancel();
            _CurrentBlock = null;
        }

        protected override void RaiseWriteCancelled(object o, AsyncCancelledEventArgs e)
        {
            base.RaiseWriteCancelled(o, e);
            _TakeBlockCancelationSource.Cancel();
            _CurrentBlock = null;
        }

        public override void Open()
        {
            try
            {
                if(_FStream == null)
                {
                    _FStream = new FileStream(_Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                    // An existing file is resumed rather than overwritten: for a 1000-byte file
                    // with a total of 5000, Size becomes 1000 and the next block lands at offset
                    // 1000.
                    if(_FStream.Length != 0)
                    {
                        Size = _FStream.Length;
                        _FStream.Seek(Size, SeekOrigin.Begin);
                    }
                }
            }
            catch(Exception ex)
            {
                RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, ex));
            }

            Task.Run(async () =>
                {
                    if(CanWrite())
                    {
                        // Finishes without reading when WaitForCompletion had already set
                        // _ExitOnEmpty and the queue is empty, or when the block being held is the
                        // final one.
                        if((_ExitOnEmpty && _BlocksChannel.Reader.Count == 0) ||
                            (_CurrentBlock != null && _CurrentBlock is FinalAsyncBlock))
                        {
                            _CurrentBlock = null;
                            RaiseWriteCompleted(this, new AsyncWriteEventArgs(_Path, _Node));
                            return;
                        }

                        try
                        {
                            // The loop ends when Close completes the channel or the linked token
                            // is cancelled; even after the write completes, it keeps waiting until
                            // one of those happens.
                            while(await _BlocksChannel.Reader.WaitToReadAsync(_TakeBlockCancelationSource.Token))
                            {
                                while(_BlocksChannel.Reader.TryRead(out _CurrentBlock))
                                {
                                    WriteCurrentBlock();
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Cancellation of the linked token is the normal way out of the loop;
                            // any other exception is rethrown into the background task.
                            if(!(ex is OperationCanceledException))
                                throw;
                        }
                    }

                    // A caller cancellation not yet reported, or a dispose before any outcome, is
                    // reported here as a cancellation.
                    if((CancelationTriggered && !_Cancelled) || IsDisposedTooSoon)
                    {
                        AsyncCancelledEventArgs e = new AsyncCancelledEventArgs(_Path, _Node, $"Write Was Canceled by source [{CancelationTriggered.ToString()}] by dispose [{IsDisposedTooSoon.ToString()}] by ");
                        RaiseWriteCancelled(this, e);
                    }
                }
            );
        }

        public async Task Write(long pStartPos, long pEndPos, byte[] buffer)
        {
            // Clearing the flag first is what lets CanWrite pass in the loop that Open starts.
            _Completed = false;

            if(_FStream == null)
                Open();

            AsyncBlock block;

            // Only a block ending exactly at the node's total size is marked final; otherwise the
            // start and end positions are simply carried along.
            if(pEndPos == TotalSize)
                block = new FinalAsyncBlock { StatPos = pStartPos, EndPos = pEndPos, Buffer = buffer };
            else
                block = new AsyncBlock { StatPos = pStartPos, EndPos = pEndPos, Buffer = buffer };

            // Throws once the linked token is cancelled, and waits while three blocks are already
            // queued.
            await _BlocksChannel.Writer.WriteAsync(block, _TakeBlockCancelationSource.Token);
        }

        protected virtual void WriteCurrentBlock()
        {
            try
            {
                if(_FStream != null)
                    _FStream.Position = this.Size;
                _FStream?.Write(_CurrentBlock.Buffer, 0, _CurrentBlock.Buffer.Length);
                _FStream?.Flush();

                this.Size += _CurrentBlock.Buffer.Length;

                // For a total of 10000 and blocks of 4096, 4096 and 1808 bytes, Size reaches
                // exactly 10000 and the write completes. Overshooting the total is reported as a
                // size mismatch.
                if(Size == TotalSize)
                    RaiseWriteCompleted(this, new AsyncWriteEventArgs(_Path, _Node));
                else if(Size > TotalSize)
                    RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, new Exception($"File sizes mismatch (actual {Size} vs expected {TotalSize})")));
            }
            catch(Exception e)
            {
                RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, e));
            }
            finally
            {
                _CurrentBlock = null;
            }
        }

        public override void Close()
        {
            // Completing the channel first lets WaitToReadAsync return false once the queued
            // blocks are drained, ending the loop before the stream is closed.
            _BlocksChannel.Writer.TryComplete();
            base.Close();
        }
    }
}
