/*
 * Serves a byte range of one local file to the requesting client. It demands ReadWrite access,
 * resolves the file node once in the constructor and returns the range from GetFile inside an OK
 * response.
 */
using System;
using System.IO;
using Logging;
using Messaging.Action;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using IO;
using IO.Path;
using Sync.Messaging.Messages.Request;
using SyncLib.DB;

namespace Sync.Messaging.Messages.Action.Request
{
    public class FileDataRequest : SyncAction<Messages.Request.FileDataRequest, Messages.Response.FileDataRequest>
    {
        private readonly IPath _path;
        private readonly IFileNode _fileNode;

        public FileDataRequest(ISyncClient pClient, Messages.Request.FileDataRequest pRequestMessage) : base(pClient, pRequestMessage)
        {
            // This must be set before StartAsync or Start runs, because the base class reads
            // RequiredAccess to decide whether Authorize is called.
            RequiredAccess = AccessType.ReadWrite;
            _path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);

            // _fileNode is assigned only when the archive has a file node for the path. When it
            // does, the node's stored path replaces the path built from the request.
            if(LocalReplica.Archive.TryGetFileNode(_path, out _fileNode))
            {
                _path = _fileNode.Path;
            }
        }

        protected override bool CheckSafePath()
        {
            return _path.IsSafePath;
        }

        protected override SyncLib.DB.PermissionResult Authorize()
        {
            return LocalReplica.HasAccess(_path, RequiredAccess);
        }

        protected override Messages.Response.FileDataRequest Run()
        {
            // StartByte and StopByte go to GetFile unchanged, with no range check here.
            return new Messages.Response.FileDataRequest
            (
                Request.ID, 
                ResponseCode.OK, 
                LocalReplica.GetFile
                (
                    _fileNode, 
                    Request.StartByte, 
                    Request.StopByte
                )
            );
        }
    }
}
