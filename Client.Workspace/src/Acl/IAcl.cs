/*
 * Exposes one access entry's ids, key and state read-only, with refresh and write-back.
 */
using DB.Client;
using System;

namespace Client.Workspace.Acl
{
    public interface IAcl
    {
        Guid ID { get; }

        Guid AccountID { get; }

        Guid WorkspaceID { get; }

        string WorkspaceKey { get; }

        AclState State { get; }

        void ReLoad();

        void UpdateChanges();
    }
}
