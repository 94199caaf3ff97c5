/*
 * Contract for listing modified, added and removed nodes under a path.
 */
using IO.Path;
using System.Collections.Generic;
using IO;


namespace Client.Vault.Offline
{
    internal interface IOfflineChanges
    {
        (List<INodeInfo> modified, List<INodeInfo> added, List<INodeInfo> removed) GetChanges(IPath path);
    }
}
