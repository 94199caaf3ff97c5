/*
 * Exposes the access-entry collection: loading, bulk refresh and write-back, creation, and
 * filtered queries by state, account or workspace.
 */
using Accounts;
using DB.Client;
using System;
using System.Collections.Generic;

namespace Client.Workspace.Acl
{
    public interface IAcls
    {
        void Load();

        void ReLoad();

        void UpdateChanges();

        IAcl Create( Guid accountID, Guid wokrkspaceID, string workspaceKey, string cryptKey );

        List<IAcl> GetAll();

        IEnumerable<IAcl> GetActive();

        IEnumerable<IAcl> GetByAccount( IAccount account );

        IEnumerable<IAcl> GetByWorkspace( Guid workspaceId );

        IEnumerable<IAcl> GetByWorkspaceAndStatus( Guid workspaceId, AclState state );
    }
}
