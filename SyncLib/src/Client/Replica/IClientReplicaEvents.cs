/*
 * Declares the event store that the client replica reads and writes. It covers creating events
 * from event info, singly or in batches, updating and deleting them by path, path key, sync
 * status, sync path type or recursive mode, counting and querying them, and opening or closing a
 * continuous database connection. Relative-path and path-key lookups are separate methods, so
 * callers must pass the kind of string each one names.
 */
using DB.Data.Connection;
using SyncLib.Archive;
using IO.Path;
using SyncLib.DB.Models.Info;
using SyncLib.DB.Models;
using System.Collections.Generic;
using DaldeNor;
using SyncLib.DB;
using Sync;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using SyncLib.Event;
using Messaging;
using IO;
using System;
using System.Data.SQLite;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;

    public interface IClientReplicaEvents : IReplicaEvents
    {
        /// <summary>
        /// These two overloads take the client-specific IClientEventInfo; the overloads further
        /// down take the general IEventInfo.
        /// </summary>
        List<Event> Create(List<IClientEventInfo> eventInfoList, bool pUpdateIfExists);

        List<Event> Create(IEnumerable<KeyValuePair<string, IClientEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents);

        List<Event> GetNewEvents();

        bool CloseContinuousDatabaseConnection();

        bool OpenContinuousDatabaseConnection();

        Event Create(IEventInfo eventInfo);

        Event Create(string path, IEventInfo eventInfo);

        Event Create(IPath pPath, IEventInfo pEventInfo, bool pUpdateIfExists);

        List<Event> Create(List<IEventInfo> eventInfoList, bool pUpdateIfExists);

        List<Event> Create(List<string> paths, IEventInfo eventInfo, bool pUpdateIfExists);

        List<Event> Create(IEnumerable<KeyValuePair<string, IEventInfo>> eventInfoToCreate, Dictionary<string, Event> ignoreEvents);

        bool Update(Event evnt);

        bool UpdateStatus(string relativePath, SyncStatus status);

        bool UpdateStatusForAll(SyncStatus status);

        bool Delete(Event pEvent);

        List<Event> Delete(SyncStatus pEventType);

        List<Event> Delete(string relativePath);

        List<Event> Delete(SyncPathType syncPath);

        List<Event> Delete(RecursiveMode recursiveMode);

        /// <summary>
        /// Returns one Event, unlike the other Delete overloads, which return lists.
        /// </summary>
        Event Delete(string relativePath, SyncPathType syncPath);

        List<Event> DeleteRecursive(string pathKey);

        List<Event> DeleteRecursive(string pathKey, SyncPathType syncPath);

        List<Event> Delete(string pRelativePath, SyncStatus pSyncStatus);

        bool AddRange(List<Event> events);

        bool UpdateRange(List<Event> events);

        bool RemoveRange(List<Event> events);

        bool Clear();

        int Count();

        /// <summary>
        /// Takes an expression tree rather than a compiled delegate, so an implementation can
        /// inspect or translate the predicate.
        /// </summary>
        int Count(Expression<Func<Event, bool>> predicate);

        void Reset();

        List<Event> GetAll();

        /// <summary>
        /// Returns a single Event, while GetAllByPath returns a list for the same path.
        /// </summary>
        Event GetByPath(string relativePath);

        List<Event> GetAllByPath(string relativePath);

        List<Event> GetAllByPaths(List<string> relativePath);

        List<Event> GetAllByPathKey(string pathKey);

        List<Event> GetAllByPathKeys(List<string> pathKeys);

        List<Event> GetNotSyncingEvents(List<string> relativePaths);

        List<Event> GetEventByStatusAndDirection(IEventInfo info);

        List<Event> GetEventByStatusAndDirectionWithPrio(IEventInfo info);

        List<Event> GetEventAndAllChildren(string relativePath);

        bool NormalizeExistingPathEvents(Event pEvent);

        bool RevertLocalChanges(string pRelativePath);
    }
}
