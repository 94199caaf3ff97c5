/*
 * Exposes the base class's cached whole-file hash as an action: Execute returns the hash for a
 * path and uses maySave to report whether a fresh entry was built rather than a cached one reused.
 */
using Ignores;
using Logging;
using Sync.Node;
using System.IO.Abstractions;
using Messaging.Enum;
using Messaging;
using Sync.Utilities;

namespace Sync.Replica
{
    public class CalculateFileHash : BaseFileAction
    {
        public CalculateFileHash(ILocalReplica replica, IAsyncFileWriterFactory asyncFileWriterFactory) : base(replica,  asyncFileWriterFactory) { }
        public string Execute(string path, out bool maySave)
        {
            return BaseFileAction.CalculateFileHash(path, out maySave);
        }
    }
}
