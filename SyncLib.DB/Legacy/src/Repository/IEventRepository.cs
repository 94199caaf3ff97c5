/*
 * Event storage contract, extending the generic repository with creation from IEventInfo
 * templates, lookups by path, path key, status, direction, workspace and location, and bulk status
 * updates and deletions. Creation overloads take one info for one or many paths, some with a flag
 * for rows that already exist; removal and clear methods return a List<Event>, while Truncate
 * returns bool.
 */
using DB.Repository;
using IO;
using System;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using System.Collections.Generic;

namespace SyncLib.DB.Repository
{
    public interface IEventRepository : IRepository<Event>
    {
        List<Event> Create(IEnumerable<IEventInfo> infoList, bool pUpdateIfExists);
        /// <summary>
        /// One info applied to many paths, returning a list, unlike the single-path Create below,
        /// which returns one Event.
        /// </summary>
        List<Event> Create(IEnumerable<String> paths, IEventInfo info, bool pUpdateIfExists);
        Event Create(String path, IEventInfo info);
        Event CreateIfNotExists(String path, IEventInfo info);
        Event CreateAndExcludeProvidedEvents(String path, IEventInfo info, Dictionary<string, Event> excludeEvents);
        
        Event GetByPath(String path);
        List<Event> GetByIDs(List<string> ids);
        List<Event> GetAllByPath(String path);
        List<Event> GetAllByPathKey(String pathkey);
        Event GetByPathAndSyncPath(String path, SyncPathType SyncPat);
        List<Event> GetEventsByWorkspace(string workspaceName);
        List<Event> GetByStatusAndDirection(IEventInfo info);
        List<Event> GetByStatusAndDirectionWithPrio(IEventInfo info);
        List<Event> GetNewEvents(string pWorkspaceName, string pLocationId, DateTime pFromDate);
        int GetNewEventCount(String pWorkspacename, string pLocationId, List<String> pAccountNames, DateTime pLastSynDstamp);
        int GetNewEventCountByLocationID(String pWorkspaceName,  string pLocationId, List<String> pAccountNames, DateTime pLastSynDstamp);
        /// <summary>
        /// Accepts several event types at once for one relative path and answers only yes or no.
        /// </summary>
        bool HasEventForPathAndTypes(List<EventType> eventTypes, String relativePath);
        List<Event> GetParentEvents(String relativePath);
        List<String> GetParentPaths(String relativePath);

        Event SetEventStatus(String relativePath, SyncStatus pStatus);
        List<Event> SetEventStatusForAll(SyncStatus status);
        List<Event> UpdateRange(List<Event> events);
        void Reset();

        List<Event> ClearEvent(String path, String roothPath);
        List<Event> ClearEvents();
        List<Event> DeleteByStatus(SyncStatus status);
        List<Event> DeleteByStatusRecursive(String relativePath, SyncStatus status);
        List<Event> DeleteByPath(String relativePath);
        List<Event> DeleteBySyncPath(SyncPathType SyncPathType);     
        List<Event> DeleteByRecursiveMode(RecursiveMode recursiveMode);
        List<Event> DeleteBySyncPathRecursive(String relativePath);
        List<Event> DeleteBySyncPathRecursive(String relativePath, SyncPathType syncPathType);
        bool LocationCreatedEvents(string pWorkspaceName, string pLocationID, DateTime pFrom);
        bool Truncate();
        List<Event> GetByPathAndSyncStatus(String pPath, SyncStatus pSyncStatus);
    }
}
