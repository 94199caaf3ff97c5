/*
 * Implements the unhandled file-system event store on the generic repository. Each watcher event
 * is wrapped in a new UnhandledFileSystemEvent and passed to Add. Clearing reads every row, then
 * deletes the whole FileSystemEventsToHandle table with raw SQL.
 */
using DB.Repository;
using IO.filesystem.Watcher;
using SyncLib.Client.DB.Repository.Index;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.Client.DB.Repository.Index
  {
  public class UnhandledFileSystemEventRepository : global::DB.Repository.Repository<UnhandledFileSystemEvent>, IUnhandledFileSystemEventRepository
    {
    public UnhandledFileSystemEventRepository(global::DB.Data.IBraberiaContext context) : base(context)
      {
      }

    public UnhandledFileSystemEvent Create(IFilesystemEvent fsEvent)
      {
      UnhandledFileSystemEvent _Item = new UnhandledFileSystemEvent(fsEvent);

      Add(_Item);

      return _Item;
      }

    public List<UnhandledFileSystemEvent> Create(List<IFilesystemEvent> fsEvets)
      {
      var _List = new List<UnhandledFileSystemEvent>();

      // A null list throws at the foreach, and an empty one gives an empty result.
      foreach (IFilesystemEvent fsEvent in fsEvets)
        {
        UnhandledFileSystemEvent _Item = new UnhandledFileSystemEvent(fsEvent);
        Add(_Item);
        _List.Add(_Item);
        }

      return _List;
      }

    public List<UnhandledFileSystemEvent> ClearUnhandledFileSystemEvents()
      {
      // ToList runs the query now, so the rows are in memory before the DELETE. A lazy query read
      // after the delete would find nothing.
      var _list = GetAll().ToList();
      Context.ExecuteSqlCommand("DELETE FROM FileSystemEventsToHandle");
      return _list;
      }
    }
  }
