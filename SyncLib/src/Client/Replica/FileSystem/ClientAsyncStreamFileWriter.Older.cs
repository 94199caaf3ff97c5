/*
 * Stream counterpart of the replica writer. Before each base WriteCurrentBlock call, it passes the
 * current block's EndPos to the progress provider, together with the workspace name and the node's
 * relative path.
 */
using System.Collections.Generic;
using System.Threading;
using IO.Filesystem;
using messages=Messaging.Messages.Delta;
using IO;
using System.IO;
using Sync.Utilities;

namespace SyncLib.Client.Replica.FileSystem
{
    public class ClientAsyncStreamFileWriter:AsyncStreamFileWriter
    {
        IProgressProvider progressProvider;

        public ClientAsyncStreamFileWriter(string workspaceName,
                                     string path,
                                     IFileNode node,
                                     List<CancellationToken> cancellationTokens,
                                     Stream outstream, IProgressProvider progressProvider)
        :base(workspaceName, path, node, cancellationTokens, outstream)
        {
         this.progressProvider = progressProvider;
        }
        /// <summary>
        /// Progress is reported before the block is handed to the base class. A null current block
        /// skips the report, but the base call still runs.
        /// </summary>
        protected override void WriteCurrentBlock()
        {
           if (CurrentBlock != null)
            {
                progressProvider.SendDownloadProgressToHandler(workspaceName, Node.Path.Relative, CurrentBlock.EndPos);
             }
            base.WriteCurrentBlock();
        }
    }
}
