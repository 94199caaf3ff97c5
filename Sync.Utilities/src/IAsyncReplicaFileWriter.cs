using System.Threading.Tasks;

namespace Sync.Utilities
{
    /// <summary>
    /// The interface allowing you to write a replica to an existing file and an optional
    /// output stream.
    /// The recommended way to use this class is to get an instance of this interface from
    /// the <em>IAsyncFileWriterFactory.GetReplicaWriterInstance</em>, and then writing
    /// in a loop until the entire file has been written.
    /// The process can also be cancelled by simply disposing this object. You may also use the 
    /// event <em>IAsyncFileWriter.WriteCompleted</em> to signal the end of the loop.
    /// <example>
    ///     <code>while (!Writer.Disposed) Replica.Write(Writer);</code>
    /// </example>
    /// </summary>
    public interface IAsyncReplicaFileWriter : IAsyncFileWriter
    {
        /// <summary>
        /// Writes a packet of data to the target file and output stream.
        /// </summary>
        /// <param name="pStartPos">The start position in bytes inside the file being written.</param>
        /// <param name="pEndPos">The ending position in bytes inside the file being written.</param>
        /// <param name="buffer">The buffer containing the packet of data to be written.</param>
        Task Write(long pStartPos, long pEndPos, byte[] buffer);
    }
}
