/*
 * Handles a delete request for one relative path in the local replica and answers with an ACK that
 * carries the replica's delete result.
 */
using IO.Path;
using Messaging.Action;
using Messaging.Client;
using Messaging.Response;
using Sync.Messaging.Messages.Request;

namespace Sync.Messaging.Messages.Action.Request
{
    public class Delete : SyncAction<Messages.Request.Delete, ACK>
    {
        private readonly IPath _path;

        public Delete(ISyncClient pClient, Messages.Request.Delete pRequestMessage) : base(pClient, pRequestMessage)
        {
            // The path is built here in the constructor because CheckSafePath and Authorize both
            // read it before Run. When the archive already knows a node for it, that node's stored
            // path replaces the built one.
            _path = LocalReplica.PathFactory.CreateFromRelativePath(Request.RelativePath);

            if(LocalReplica.Archive.TryGetNode(_path, out IO.INodeInfo node))
            {
                _path = node.Path;
            }
        }

        protected override bool CheckSafePath()
        {
            return _path.IsSafePath;
        }

        protected override SyncLib.DB.PermissionResult Authorize()
        {
            // A null or empty path is denied here, before any HasAccess lookup.
            if (Request.RelativePath == null || string.IsNullOrEmpty(Request.RelativePath))
            {
                return SyncLib.DB.PermissionResult.Denied;
            }

            return LocalReplica.HasAccess(_path, RequiredAccess);
        }

        protected override ACK Run()
        {
            var result = LocalReplica.Delete(_path, Request.NodeType);
            return new ACK(Request.ID, result);
        }
    }
}
