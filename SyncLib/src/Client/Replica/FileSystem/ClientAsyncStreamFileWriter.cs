/*
 * Writes a downloaded file stream through the base writer while reporting download progress for
 * the node's relative path.
 */
using IO;
using IO.Path;
using Sync.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SyncLib.Client.Replica.FileSystem
{
    public class ClientAsyncStreamFileWriter : AsyncStreamFileWriter
    {        
        private IProgressProvider _progressProvider;
        public ClientAsyncStreamFileWriter(string pWorkspaceName, string pPath, IFileNode pNode, List<CancellationToken> pCancellationTokens, System.IO.Stream pStream, IProgressProvider progressProvider) : base(pWorkspaceName, pPath, pNode, pCancellationTokens, pStream)
        {
            _progressProvider = progressProvider;
        }

        /// <summary>
        /// A background task, not awaited, runs beside base.WriteBlock. It polls until Size reaches
        /// TotalSize or CanWrite turns false, sending the current Size at most about once a second.
        /// For example, with start at 0.0 s, passes at 0.4 s and 0.9 s send nothing, and a pass at
        /// 1.02 s sends and moves start to 1.02 s.
        /// </summary>
        protected override void WriteBlock(long offset = 0)
        {
            var task = Task.Run(() => {
                DateTime start = DateTime.Now;
                while (Size < TotalSize && CanWrite())
                {
                    var current = DateTime.Now;

                    if ((current - start).TotalSeconds >= 1)
                    {
                        // send event
                        _progressProvider.SendDownloadProgressToHandler(workspaceName, _Node.Path.Relative, Size);
                        start = current;
                    }
                }
                return;                
            });
            
            base.WriteBlock(offset);            
        }
    }
}
