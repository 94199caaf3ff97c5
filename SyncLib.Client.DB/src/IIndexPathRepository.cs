/*
 * Defines three index kinds and a repository that adds IndexPath entries singly or in batches and
 * clears them.
 */
using DB.Repository;
using System.Collections.Generic;

namespace SyncLib.Client.DB
  {
  public enum IndexPathType
    {
    FullIndex,
    PathIndex,
    EventIndex,
    }

  public interface IIndexPathRepository : IRepository<IndexPath>
    {
    IndexPath Create(IndexPath path);

    List<IndexPath> Create(List<IndexPath> paths);

    List<IndexPath> ClearIndexPaths();
    }
  }
