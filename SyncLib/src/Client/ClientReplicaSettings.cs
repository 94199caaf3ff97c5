/*
 * Provides replica settings whose unit of work is a ClientUnitOfWork built from database info for
 * the given workspace name.
 */
using SyncLib.Client.DB;
using Sync.Replica;
using SyncLib.DB.UnitOfWork;

namespace SyncLib.Client
{
  public class ClientReplicaSettings : ReplicaSettings
  {
    public ClientReplicaSettings(string workspaceName) : base(workspaceName)
    {
    }

    protected override IBaseUnitOfWork GetUnitOfWork(string workspaceName)
    {
      return new ClientUnitOfWork(DBInfoFactory.Create(workspaceName));
    }
  }
}
