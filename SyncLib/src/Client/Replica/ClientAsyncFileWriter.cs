/*
 * Supplies client-side file writers that report download progress to an IProgressProvider. The
 * factory keeps one provider and passes it to every replica writer and stream writer it creates
 * through the two overrides. The base factory decides which override runs. Before the base class
 * writes each block, ClientAsyncReplicaFileWriter sends the workspace name, the node's relative
 * path and the block's EndPos to the provider.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using DaldeNor;
using IO;
using DB.Models;
using Sync.Node;
using Sync.Utilities;
using System.Threading;
using IO.Filesystem;
using AccessControl;
using SyncLib.Client.Replica.FileSystem;


namespace  SyncLib.Client.Replica
{
    public class ClientAsyncFileWriterFactory : AsyncFileWriterFactory
    {
        IProgressProvider progressProvider;

        public ClientAsyncFileWriterFactory(IProgressProvider progressProvider)
        {
           this.progressProvider = progressProvider;
        }

        protected override IAsyncReplicaFileWriter GetReplicaWriter(string pWorkspaceName, string pPath, IFileNode pNode, List<System.Threading.CancellationToken> pCancellationTokens)
        {
            // The same provider instance is shared by every writer this factory creates. The
            // replica writer takes the provider as its second constructor argument, while the
            // stream writer below takes it last.
            return new ClientAsyncReplicaFileWriter(pWorkspaceName,progressProvider, pPath, pNode, pCancellationTokens);
        }

        protected override IAsyncStreamFileWriter GetStreamWriter(string pWorkspaceName, string pPath, IFileNode pNode, List<System.Threading.CancellationToken> pCancellationTokens, Stream pStream)
        {
            return new ClientAsyncStreamFileWriter(pWorkspaceName,pPath, pNode, pCancellationTokens, pStream, progressProvider);
        }
    }
    public class ClientAsyncReplicaFileWriter : AsyncReplicaFileWriter
    {
        IProgressProvider progressProvider;
        public ClientAsyncReplicaFileWriter(string pWorkspaceName, IProgressProvider progressProvider, string pPath, IFileNode pNode, List<System.Threading.CancellationToken> pCancellationTokens) : base(pWorkspaceName, pPath, pNode, pCancellationTokens)
        {
            this.progressProvider = progressProvider;
        }

         /// <summary>
         /// Progress is sent before the base class writes the block, so the reported EndPos runs
         /// ahead of the data on disk by one block. When there is no current block nothing is
         /// reported, but the base write still runs.
         /// </summary>
         protected override void WriteCurrentBlock()
         {
             if (_CurrentBlock != null)
            {
                 progressProvider.SendDownloadProgressToHandler(workspaceName, _Node.Path.Relative, _CurrentBlock.EndPos);
             }
            base.WriteCurrentBlock();
         }
    }
}
