/*
 * Declares the client's event store on top of the shared event repository and the generic Event
 * repository. Events are created from info objects and paths, looked up by path, path key, sync
 * path type, status and direction, given new statuses, and deleted by status, path, sync path or
 * recursive mode. Most writes and deletes hand back Event lists rather than counts.
 */
using DB.Repository;
using SyncLib;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.DB.Repository;
using System.Collections.Generic;

namespace SyncLib.Client.DB
  {
  public interface IClientEventRepository : IEventRepository, IRepository<Event>
    {
    /// <summary>
    /// pUpdateIfExists lets the caller choose what a create does when the event already exists.
    /// </summary>
    List<Event> Create(IEnumerable<IEventInfo> infoList, bool pUpdateIfExists);

    List<Event> Create(IEnumerable<string> paths, IEventInfo info, bool pUpdateIfExists);

    Event Create(string path, IEventInfo info);

    Event CreateIfNotExists(string path, IEventInfo info);

    Event CreateAndExcludeProvidedEvents(string path, IEventInfo info, Dictionary<string, Event> excludeEvents);


    Event GetByPath(string path);

    List<Event> GetAllByPath(string path);

    List<Event> GetAllByPathKey(string pathkey);

    Event GetByPathAndSyncPath(string path, SyncPathType SyncPat);


    List<Event> GetByStatusAndDirection(IEventInfo info);

    List<Event> GetByStatusAndDirectionWithPrio(IEventInfo info);


    Event SetEventStatus(string relativePath, SyncStatus pStatus);
    List<Event> SetEventStatusForAll(SyncStatus status);

    List<Event> UpdateRange(List<Event> events);


    void Reset();

    List<Event> ClearEvent(string path, string roothPath);

    /// <summary>
    ///   Deletes all events
    /// </summary>
    List<Event> ClearEvents();

    List<Event> DeleteByStatus(SyncStatus status);

    List<Event> DeleteByStatusRecursive(string relativePath, SyncStatus status);

    List<Event> DeleteByPath(string relativePath);

    List<Event> DeleteBySyncPath(SyncPathType SyncPathType);

    List<Event> DeleteByRecursiveMode(RecursiveMode recursiveMode);

    /// <summary>
    /// The overload below also narrows the recursive delete by SyncPathType.
    /// </summary>
    List<Event> DeleteBySyncPathRecursive(string relativePath);

    List<Event> DeleteBySyncPathRecursive(string relativePath, SyncPathType syncPathType);

    /// <summary>
    /// Unlike the other deletions, Truncate reports only a bool instead of the events.
    /// </summary>
    bool Truncate();

    #region Client

    List<Event> GetByPathAndSyncStatus(string pPath, SyncStatus pSyncStatus);

    #endregion Client
    }
  }
