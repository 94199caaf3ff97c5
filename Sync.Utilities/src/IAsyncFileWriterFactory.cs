using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Sync.Utilities
{
    /// <summary>
    /// The factory that returns instances of <em>IAsyncReplicaFileWriter</em> and
    /// <em>IAsyncStreamFileWriter</em>.
    /// </summary>
    public interface IAsyncFileWriterFactory
    {
        /// <summary>
        /// Get an instance of <em>IAsyncReplicaFileWriter</em>.
        /// </summary>
        /// <param name="pWorkspaceName">The name of the current workspace.</param>
        /// <param name="pPath">The path the <em>IAsyncOpenReplica</em> provided by the server.</param>
        /// <param name="pNode">
        /// The file that is to be written, see <em>IO.IFileNode</em>.
        /// </param>
        /// <param name="pCancellationTokens">List of cancellation tokens.</param>
        /// <returns>An instance of <em>IAsyncReplicaFileWriter</em>.</returns>
        IAsyncReplicaFileWriter GetReplicaWriterInstance(string pWorkspaceName, string pPath,
            IO.IFileNode pNode, List<CancellationToken> pCancellationTokens);

        /// <summary>
        /// Get an instance of <em>IAsyncStreamFileWriter</em>.
        /// </summary>
        /// <param name="pWorkspaceName">The name of the current workspace.</param>
        /// <param name="pPath">The path the <em>IAsyncOpenReplica</em> provided by the server.</param>
        /// <param name="pNode">
        /// The file that is to be written, see <em>IO.IFileNode</em>.
        /// </param>
        /// <param name="pCancellationTokens">List of cancellation tokens.</param>
        /// <param name="pStream">Stream to be filled.</param>
        /// <returns>An instance of <em>IAsyncStreamFileWriter</em>.</returns>
        IAsyncStreamFileWriter GetStreamWriterInstance(string pWorkspaceName, string pPath,
            IO.IFileNode pNode, List<CancellationToken> pCancellationTokens, Stream pStream);
    }
}
