/*
 * Defines a disposable contract for writing a file asynchronously: callers open, write, close and
 * wait for completion, and learn the outcome through completion, failure and cancellation events.
 * The two variants differ only in Write: one takes a start position, an end position and a byte
 * buffer, and the other takes no arguments.
 */
using System;

namespace SyncLib.Utilities
{
	public interface IAsyncFileWriter : IDisposable
	{
		/// <summary>
		/// Rozmar pripraveny pro zapis.
		/// </summary>
		long Size { get; set; }
		/// <summary>
		/// Celkovy rozmer celeho souboru.
		/// </summary>
		long TotalSize { get; set; }
		event EventHandler<AsyncWriteSucceedEventArgs> WriteCompleted;
		event EventHandler<AsyncWriteFailedEventArgs> WriteFailed;
		event EventHandler<AsyncCancelledEventArgs> WriteCancelled;

		bool IsCanceled { get; }
		void Close();
		void Open();

		bool Disposed { get; }
		Tuple<bool, AsyncWriteDisposeException> GracefullyDisposed { get; }
		void WaitForCompletion();
	}

	public interface IAsyncReplicaFileWriter : IAsyncFileWriter, IDisposable
	{
		void Write(long pStartPos, long pEndPos, byte[] buffer);
	}

	public interface IAsyncStreamFileWriter : IAsyncFileWriter, IDisposable
	{
		void Write();
	}
}
