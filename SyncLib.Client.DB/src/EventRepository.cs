/*
 * Stores client sync events in the Event table, matched in practice by a normalized relative path
 * plus a sync type, with enum fields kept as their names. The create methods normalize the path
 * and look for a row with the same path and sync type. They either add a PENDING event or rewrite
 * the existing row back to PENDING, and the list overloads loop over the single-item methods.
 * Delete methods return the rows they remove, while the bulk status, reset and truncate methods
 * run raw SQL over the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Models;
using IO.Path;
using Microsoft.Data.Sqlite;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.DB.Repository;

namespace SyncLib.Client.DB
{
    public class EventRepository : SyncLib.DB.Repository.EventRepository, IClientEventRepository
    {
        public EventRepository(IBraberiaContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns every stored event; this client override does not use the workspace, location or
        /// timestamp arguments.
        /// </summary>
        public override List<Event> GetNewEvents(string pWorkspaceName, string pLocationId, DateTime pLastSyncDstamp)
        {
            return GetAll().ToList();
        }

        public Event GetByPath(String path)
        {
            return Find(e => e.Path == path).FirstOrDefault();
        }

        public List<Event> GetAllByPath(String path)
        {
            return Find(e => e.Path == path).ToList();
        }

        public List<Event> GetAllByPathKey(String pathKey)
        {
            return Find(e => e.PathKey == pathKey).ToList();
        }

        /// <summary>
        /// Sync types are stored by enum name, so the comparison is against SyncPath.ToString().
        /// </summary>
        public Event GetByPathAndSyncPath(String path, SyncPathType SyncPath)
        {
            return Find(e => e.Path == path && e.SyncType == SyncPath.ToString()).FirstOrDefault();
        }

        public List<Event> GetByPathAndSyncStatus(String pPath, SyncStatus pSyncStatus)
        {
            return Find(e => e.Path == pPath && e.SyncStatus == pSyncStatus.ToString()).ToList();
        }

        /// <summary>
        /// With pUpdateIfExists true each info is upserted through Create, so the result has one
        /// entry per input; with false, infos whose path and sync type already exist are skipped
        /// and only new events are returned.
        /// </summary>
        public List<Event> Create(IEnumerable<IEventInfo> infoList, bool pUpdateIfExists = true)
        {
            var events = new List<Event>();
            foreach (var info in infoList)
            {
                if (pUpdateIfExists)
                {
                    events.Add(Create(info.Path, info));
                }
                else
                {
                    var result = CreateIfNotExists(info.Path, info);
                    if (result != null)
                    {
                        events.Add(result);
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// The same info object is reused for every path, and each newly added event writes its
        /// path into info.Path.
        /// </summary>
        public List<Event> Create(IEnumerable<string> paths, IEventInfo info, bool pUpdateIfExists = true)
        {
            var events = new List<Event>();

            foreach (var path in paths)
            {
                if (pUpdateIfExists)
                {
                    events.Add(Create(path, info));
                }
                else
                {
                    var result = CreateIfNotExists(path, info);
                    if (result != null)
                    {
                        events.Add(result);
                    }
                }
            }

            return events;
        }

        public List<Event> DeleteByPath(string path)
        {
            var events = Find(e => e.Path == path).ToList();
            RemoveRange(events);
            return events;
        }

        /// <summary>
        /// Upserts one event: a new row is added as PENDING, while an existing row with the same
        /// normalized path and sync type is reset to PENDING and takes the incoming event type,
        /// direction and sync type. An existing row whose event type is NONE is returned unchanged.
        /// High priority is only ever raised here, never cleared; Reset clears it.
        /// </summary>
        public Event Create(String path, IEventInfo info)
        {
            // Only client infos can be stored; a server info fails before any lookup or write.
            if (!(info is IClientEventInfo))
            {
                throw new InvalidCastException("IServerEventInfo instead of IClientEventInfo");
            }

            var clientInfo = info as IClientEventInfo;
            path = PathHelper.NormalizeRelativePath(path);
            var newEvent = GetByPathAndSyncPath(path, clientInfo.SyncType);

            if (newEvent == null)
            {
                // Writes the normalized path back into the caller's info before the Event is built
                // from it.
                info.Path = path;
                clientInfo.SyncStatus = SyncStatus.PENDING;
                newEvent = new Event(clientInfo);
                Add(newEvent);
            }
            else
            {
                if (newEvent.GetEventType() != EventType.NONE)
                {
                    newEvent.SyncStatus = SyncStatus.PENDING.ToString();
                    newEvent.EventType = clientInfo.EventType.ToString();
                    newEvent.SyncDirection = clientInfo.SyncDirection.ToString();
                    newEvent.SyncType = clientInfo.SyncType.ToString();
                    if (clientInfo.HighPriority)
                    {
                        newEvent.IsHighPriority = true;
                    }

                    Update(newEvent);
                }
            }
            return newEvent;
        }

        /// <summary>
        /// Same lookup as Create, but an existing row is left untouched and null is returned, which
        /// the list overloads use to drop duplicates.
        /// </summary>
        public Event CreateIfNotExists(string path, IEventInfo info)
        {
            if (!(info is IClientEventInfo))
            {
                throw new InvalidCastException("IServerEventInfo instead of IClientEventInfo");
            }

            var clientInfo = info as IClientEventInfo;
            path = PathHelper.NormalizeRelativePath(path);
            var newEvent = GetByPathAndSyncPath(path, clientInfo.SyncType);

            if (newEvent == null)
            {
                info.Path = path;
                clientInfo.SyncStatus = SyncStatus.PENDING;
                newEvent = new Event(clientInfo);
                Add(newEvent);
                return newEvent;
            }

            return null;
        }

        /// <summary>
        /// Reuses the event found in excludeEvents under the normalized path by reloading it by ID.
        /// If there is no entry, the entry is null, or no row has that ID, a new PENDING event is
        /// added. Unlike Create, it does not look up by path and sync type, and it also rewrites
        /// events whose type is NONE.
        /// </summary>
        public Event CreateAndExcludeProvidedEvents(String path, IEventInfo info,
            System.Collections.Generic.Dictionary<string, Event> excludeEvents)
        {
            path = PathHelper.NormalizeRelativePath(path);
            Event result = null;
            // The dictionary must be keyed by normalized relative paths, since the lookup uses the
            // path after normalization.
            if (excludeEvents.ContainsKey(path))
            {
                var excludeEvent = excludeEvents[path];
                if (excludeEvent != null)
                {
                    result = Get(excludeEvent.ID);
                }
            }

            if (result == null)
            {
                info.Path = path;
                if (info is IClientEventInfo)
                {
                    (info as IClientEventInfo).SyncStatus = SyncStatus.PENDING;
                    result = new Event(info as IClientEventInfo);
                    Add(result);
                }
                else
                {
                    throw new InvalidCastException("IServerEventInfo instead of IClientEventInfo");
                }
            }
            else
            {
                if (info is IClientEventInfo)
                {
                    var clientInfo = info as IClientEventInfo;
                    result.SyncStatus = SyncStatus.PENDING.ToString();
                    result.EventType = clientInfo.EventType.ToString();
                    result.SyncDirection = clientInfo.SyncDirection.ToString();
                    result.SyncType = clientInfo.SyncType.ToString();
                    if (clientInfo.HighPriority)
                    {
                        result.IsHighPriority = true;
                    }

                    Update(result);
                }
                else
                {
                    throw new InvalidCastException("IServerEventInfo instead of IClientEventInfo");
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the events for one path that are no longer pending, plus any IGNORE events
        /// whatever their status; pending events of other sync types stay queued.
        /// </summary>
        public List<Event> ClearEvent(String path, String rootPath)
        {
            // Strips rootPath but keeps its last character: path "/ws/a/b" with root "/ws/" gives
            // Substring(3), so "/a/b" is what gets normalized.
            if (!String.IsNullOrEmpty(rootPath) && path.StartsWith(rootPath, StringComparison.Ordinal))
            {
                path = path.Substring(rootPath.Length - 1);
            }

            path = PathHelper.NormalizeRelativePath(path);
            List<Event> events = GetAllByPath(path).Where(e => e.GetSyncStatus() != SyncStatus.PENDING ||
                                                               e.GetSyncType() == SyncPathType.IGNORE).ToList();
            foreach (Event deleteEvent in events)
            {
                Remove(deleteEvent);
            }

            return events;
        }

        /// <summary>
        /// Changes the status of the first event found for the path and returns it only when the
        /// status actually changed; an unknown path or an unchanged status gives null.
        /// </summary>
        public Event SetEventStatus(String pPath, SyncStatus pStatus)
        {
            Event setEvent = GetByPath(pPath);

            if (setEvent != null)
            {
                if (!setEvent.SyncStatus.Equals(pStatus.ToString()))
                {
                    setEvent.SyncStatus = pStatus.ToString();
                    Update(setEvent);
                    return setEvent;
                }
            }

            return null;
        }

        /// <summary>
        /// A single SQL UPDATE sets every row's status, then all events are read back and returned.
        /// </summary>
        public List<Event> SetEventStatusForAll(SyncStatus status)
        {
            Context.ExecuteSqlCommand("UPDATE Event Set SyncStatus = @p0", new SqliteParameter("@p0", status.ToString()));
            return GetAll().ToList();
        }

        public List<Event> DeleteByStatus(SyncStatus status)
        {
            var events = Find(e => e.SyncStatus == status.ToString()).ToList();
            RemoveRange(events);
            return events;
        }

        /// <summary>
        /// Removes only descendants with the given status: the separator is appended before the
        /// prefix match, so for "docs" a row "docs/a.txt" matches, but "docs" itself and "docs2/x"
        /// do not (with / as separator).
        /// </summary>
        public List<Event> DeleteByStatusRecursive(string relativePath, SyncStatus status)
        {
            if (!relativePath.EndsWith(String.Format("{0}", System.IO.Path.DirectorySeparatorChar)))
            {
                relativePath += System.IO.Path.DirectorySeparatorChar;
            }

            var events = Find(e => e.Path.StartsWith(relativePath) && e.SyncStatus == status.ToString()).ToList();
            RemoveRange(events);
            return events;
        }

        public List<Event> DeleteBySyncPath(SyncPathType syncPathType)
        {
            var events = Find(e => e.SyncType == syncPathType.ToString()).ToList();
            RemoveRange(events);
            return events;
        }

        /// <summary>
        /// Removes the path itself and everything under it, whatever the sync type; the
        /// separator-terminated prefix keeps siblings such as "docs2" out when removing "docs".
        /// </summary>
        public List<Event> DeleteBySyncPathRecursive(string relativePath)
        {
            var relativePathWithSeparator = relativePath;
            if (!relativePath.EndsWith(String.Format("{0}", System.IO.Path.DirectorySeparatorChar)))
            {
                relativePathWithSeparator += System.IO.Path.DirectorySeparatorChar;
            }

            var events = Find(e => e.Path.StartsWith(relativePathWithSeparator) || e.Path == relativePath).ToList();
            RemoveRange(events);
            return events;
        }

        /// <summary>
        /// Same subtree rule as the overload above, but only rows with the given sync type are
        /// removed.
        /// </summary>
        public List<Event> DeleteBySyncPathRecursive(string relativePath, SyncPathType syncPathType)
        {
            var relativePathWithSeparator = relativePath;
            if (!relativePath.EndsWith(String.Format("{0}", System.IO.Path.DirectorySeparatorChar)))
            {
                relativePathWithSeparator += System.IO.Path.DirectorySeparatorChar;
            }

            var events = Find(e =>
                e.Path.StartsWith(relativePathWithSeparator) && e.SyncType == syncPathType.ToString() ||
                e.Path == relativePath && e.SyncType == syncPathType.ToString()).ToList();
            RemoveRange(events);
            return events;
        }

        public List<Event> DeleteByRecursiveMode(RecursiveMode recursiveMode)
        {
            var events = Find(e => e.RecursiveMode == recursiveMode.ToString()).ToList();
            RemoveRange(events);
            return events;
        }

        /// <summary>
        /// Marks each event for update one at a time and returns the same list instance.
        /// </summary>
        public List<Event> UpdateRange(List<Event> events)
        {
            foreach (var dbEvent in events)
            {
                Update(dbEvent);
            }

            return events;
        }

        /// <summary>
        /// Two table-wide updates: every event loses high priority, written as "False" (the bool
        /// string form the priority query compares against), and goes back to PENDING.
        /// </summary>
        public void Reset()
        {
            Context.ExecuteSqlCommand("UPDATE Event Set HighPriority = @p0",
                new SqliteParameter("@p0", bool.FalseString));
            Context.ExecuteSqlCommand("UPDATE Event Set SyncStatus = @p0",
                new SqliteParameter("@p0", SyncStatus.PENDING.ToString()));
        }

        /// <summary>
        /// Filters by the status and direction carried in the info; a non-client info gives an
        /// empty list rather than an exception.
        /// </summary>
        public List<Event> GetByStatusAndDirection(IEventInfo info)
        {
            var events = new List<Event>();

            if (info is IClientEventInfo)
            {
                IClientEventInfo clientInfo = info as IClientEventInfo;
                events = Find(e => e.SyncStatus == clientInfo.SyncStatus.ToString() &&
                                   e.SyncDirection == clientInfo.SyncDirection.ToString()).ToList();
            }

            return events;
        }

        /// <summary>
        /// Adds a match on the priority flag, which is stored as the bool's string form.
        /// </summary>
        public List<Event> GetByStatusAndDirectionWithPrio(IEventInfo info)
        {
            var events = new List<Event>();

            if (info is IClientEventInfo)
            {
                IClientEventInfo clientInfo = info as IClientEventInfo;
                events = Find(e => e.SyncStatus == clientInfo.SyncStatus.ToString() &&
                                   e.SyncDirection == clientInfo.SyncDirection.ToString() &&
                                   e.HighPriority == clientInfo.HighPriority.ToString()).ToList();
            }

            return events;
        }

        public List<Event> ClearEvents()
        {
            var things = GetAll();
            Context.ExecuteSqlCommand("DELETE FROM Event");
            return things.ToList();
        }

        /// <summary>
        /// Deletes every event row with raw SQL; the result is always true.
        /// </summary>
        public bool Truncate()
        {
            Context.ExecuteSqlCommand($"DELETE FROM Event");
            return true;
        }
    }
}
