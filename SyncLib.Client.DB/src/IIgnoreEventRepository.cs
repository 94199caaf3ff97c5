/*
 * Stores ignored events for the client. They can be created from an existing Event, from an
 * IgnoredEvent, or from many paths sharing one client event info. They are looked up by relative
 * path or path key, or recursively deleted by path.
 */
using SyncLib.DB.Models.Info;
using System.Collections.Generic;
using DB.Repository;
using SyncLib.DB;

namespace SyncLib.Client.DB
  {
  public interface IIgnoreEventRepository: IRepository<IgnoredEvent>
    {
    IgnoredEvent Create(SyncLib.DB.Models.Event @event);
    IgnoredEvent Create(IgnoredEvent @event);

    IEnumerable<IgnoredEvent> Create(List<string> paths, IClientEventInfo info);

    IEnumerable<IgnoredEvent> GetByPath(string relativePath);

    IEnumerable<IgnoredEvent> GetByPathKey(string relativePathKey);

    IEnumerable<IgnoredEvent> DeleteRecursive(string relativePath);

    IgnoredEvent GetByPathAndSyncPath(string relativePath, SyncPathType SyncPath);
    }
  }
