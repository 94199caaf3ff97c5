/*
 * Extends the shared node repository with a batch lookup of child nodes for a list of parent keys.
 */
using System.Collections.Generic;
using SyncLib.DB.Models;
using SyncLib.DB.Repository;
using DB.Repository;

namespace SyncLib.Client.DB
  {
  public interface IClientNodeRepository : INodeRepository, IRepository<Node>
    {
    List<Node> GetChildNodesByParentKeys(List<string> pParentKeys);
    }
  }
