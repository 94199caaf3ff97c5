/*
 * Groups the client's repositories for ignored events, unhandled file-system events, paths to
 * index, unhandled events and client events behind one disposable unit of work. A separate
 * provider interface hands out instances through Get.
 */
using System;
using DB.UnifOfWork;
using SyncLib.Client.DB.UnitOfWork;
using SyncLib.DB.UnitOfWork;

namespace SyncLib.Client.DB
  {
  public interface IClientUnitOfWork :IClientIWorkspaceUnitOfWork, IWorkspaceUnitOfWork, IUnitOfWork, IDisposable
    {
    IIgnoreEventRepository IgnoreEvents { get; }
    IUnhandledFileSystemEventRepository UnhandledFileSystemEvents { get; }
    IIndexPathRepository PathsToIndex { get; }
    IUnhandledEventRepository UnhandledEvents { get; }
    IClientEventRepository Events { get; }


    void ClearIndex();
    }


  public interface IClientUnitOfWorkProvider
    {
    IClientUnitOfWork Get();
    }
  }
