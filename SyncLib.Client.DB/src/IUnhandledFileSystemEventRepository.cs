/*
 * Keeps file-system watcher events that still need handling as UnhandledFileSystemEvent entities,
 * created singly or in a batch, with a clear operation that returns a list.
 */
using DB.Repository;
using IO.filesystem.Watcher;
using SyncLib.Client.DB.Repository.Index;
using System.Collections.Generic;

namespace SyncLib.Client.DB
  {
  public interface IUnhandledFileSystemEventRepository : IRepository<UnhandledFileSystemEvent>
    {
    UnhandledFileSystemEvent Create(IFilesystemEvent fsEvent);

    List<UnhandledFileSystemEvent> Create(List<IFilesystemEvent> fsEvets);

    List<UnhandledFileSystemEvent> ClearUnhandledFileSystemEvents();
    }
  }
