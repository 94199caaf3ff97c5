/*
 * Repository for unhandled events that adds them one at a time or as a list, and offers a clear
 * operation returning a list.
 */
using DB.Repository;
using System.Collections.Generic;

namespace SyncLib.Client.DB
  {
  public interface IUnhandledEventRepository : IRepository<UnhandledEvent>
    {
    UnhandledEvent Create(UnhandledEvent path);

    List<UnhandledEvent> Create(List<UnhandledEvent> paths);

    List<UnhandledEvent> ClearUnhandledEvents();
    }
  }
