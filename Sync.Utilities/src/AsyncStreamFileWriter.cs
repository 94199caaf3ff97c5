/*
 * Copies a whole source stream into a file in one synchronous pass, in 4096-byte chunks written
 * from a chosen starting offset. Write opens the target on first use and calls WriteBlock.
 * WriteBlock keeps Size at the offset just past the last written byte, truncates the file there,
 * and reports completed when Size equals the node's total and failed otherwise. A caller
 * cancellation or an early dispose stops the copy and is reported instead. The writer owns the
 * source stream and disposes it on Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IO;

namespace Sync.Utilities
{
    public class AsyncStreamFileWriter : AsyncFileWriter, IAsyncStreamFileWriter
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

        protected readonly Stream _Stream;

        public AsyncStreamFileWriter(string pWorkspaceName, string pPath, IFileNode pNode, List<CancellationToken> pCancellationTokens, Stream pStream) : base(pWorkspaceName, pPath, pNode, pCancellationTokens)
        {
            _Stream = pStream;
        }

        protected override void RaiseWriteCompleted(object o, AsyncWriteEventArgs e)
        {
            base.RaiseWriteCompleted(o, e);
        }

        protected override void RaiseWriteFailed(object o, AsyncWriteFailedEventArgs e)
        {
            base.RaiseWriteFailed(o, e);
        }

        public override void Open()
        {
            try
            {
                // Unlike the replica writer, nothing is resumed here: existing bytes stay until
                // the copy overwrites them, and SetLength later trims whatever is left beyond the
                // copied data.
                if(_FStream == null)
                    _FStream = new FileStream(_Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
            }
            catch(Exception ex)
            {
                RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, ex));
            }
        }

        public void Write(long offset = 0)
        {
            _Completed = false;

            if(_FStream == null)
                Open();

            WriteBlock(offset);
        }

        protected virtual void WriteBlock(long offset = 0)
        {
            try
            {
                byte[] buffer = new byte[4096];
                int length = 0;

                // Each chunk is read before CanWrite is checked, so the chunk read at the moment
                // cancellation is noticed is dropped unwritten.
                while((length = _Stream.Read(buffer, 0, 4096)) > 0 && CanWrite())
                {
                    try
                    {
                        if(_FStream != null)
                            _FStream.Position = offset;
                        _FStream?.Write(buffer, 0, length);
                        offset += length;

                        // Size includes the starting offset: starting at 2000 and copying 8000
                        // bytes leaves Size at 10000.
                        this.Size = offset;
                    }
                    catch(Exception ex)
                    {
                        // An OperationCanceledException for a single chunk is ignored and the loop
                        // moves on to the next read; any other error reaches the outer handler and
                        // is reported as a failure.
                        if(!(ex is OperationCanceledException))
                            throw;
                    }
                }

                if((CancelationTriggered && !_Cancelled) || IsDisposedTooSoon)
                {
                    AsyncCancelledEventArgs e = new AsyncCancelledEventArgs(_Path, _Node, $"Write Was Cancelled by source [{CancelationTriggered}] by dispose [{IsDisposedTooSoon}] by ");
                    RaiseWriteCancelled(this, e);
                    return;
                }

                // Cuts off bytes left over from a longer earlier file. This is skipped on
                // cancellation, so a partially copied file keeps its length.
                _FStream?.SetLength(offset);

                if(Size == TotalSize)
                    RaiseWriteCompleted(this, new AsyncWriteEventArgs(_Path, _Node));
                else
                    RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, new Exception($"File sizes mismatch (actual: {Size} vs expected: {TotalSize})")));
            }
            catch(Exception e)
            {
                RaiseWriteFailed(this, new AsyncWriteFailedEventArgs(_Path, _Node, e));
            }
        }

        public override void Close()
        {
            base.Close();
            // Disposing the source here means the same stream cannot be copied again after Close.
            _Stream?.Dispose();
        }
    }
}
