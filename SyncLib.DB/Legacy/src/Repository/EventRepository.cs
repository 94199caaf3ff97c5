/*
 * Event storage layer built on the base repository's Find and Count. Path lookups, parent-chain
 * queries and bulk creation are written here, while storage-specific work such as deletes, status
 * changes and the single-event Create and CreateIfNotExists is left abstract. The bulk Create
 * overloads route each item through those abstract creators, and the parent queries build their
 * path lists with GetParentPaths.
 */
using DB.Data;
using DB.Repository;
using IO.Path;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyncLib.DB.Repository
{
    public abstract class EventRepository : Repository<Event>, IEventRepository
    {
        public abstract List<Event> GetEventsByWorkspace(string workspaceName);
        public abstract List<Event> GetNewEvents(string pWorkspaceName, string pLocationId, DateTime pFromDate);
        public abstract int GetNewEventCount(string pWorkspaceName, string pLocationId, List<string> pAccountNames, DateTime pLastSynDstamp);
        public abstract int GetNewEventCountByLocationID(string pWorkspaceName, string pLocationId, List<string> pAccountNames, DateTime pLastSynDstamp);
        public abstract List<Event> DeleteByPath(string path);
        public abstract List<Event> DeleteByRecursiveMode(RecursiveMode recursiveMode);
        public abstract void Reset();
        public abstract Event Create(string path, IEventInfo info);
        public abstract Event CreateIfNotExists(string path, IEventInfo info);
        public abstract Event CreateAndExcludeProvidedEvents(string path, IEventInfo info, Dictionary<string, Event> excludeEvents);
        public abstract List<Event> GetByStatusAndDirection(IEventInfo info);
        public abstract List<Event> GetByStatusAndDirectionWithPrio(IEventInfo info);
        public abstract List<Event> ClearEvent(string path, string rootPath);
        public abstract Event SetEventStatus(string pPath, SyncStatus pStatus);
        public abstract List<Event> SetEventStatusForAll(SyncStatus status);
        public abstract List<Event> DeleteByStatus(SyncStatus status);
        public abstract List<Event> DeleteByStatusRecursive(string relativePath, SyncStatus status);
        public abstract List<Event> DeleteBySyncPath(SyncPathType syncPathType);
        public abstract List<Event> DeleteBySyncPathRecursive(string relativePath);
        public abstract List<Event> DeleteBySyncPathRecursive(string relativePath, SyncPathType syncPathType);
        public abstract List<Event> UpdateRange(List<Event> events);
        public abstract List<Event> ClearEvents();
        public abstract bool Truncate();
        public abstract bool LocationCreatedEvents(string pWorkspaceName, string pLocationID, DateTime pFrom);

        #region Constructors
        protected EventRepository(IBraberiaContext context) : base(context)
        { }

        #endregion

        #region Retrieve

        public Event GetByPath(string path)
        {
            // Returns null when no event has this exact path; when several match, the first one
            // returned by Find wins.
            return Find(e => e.Path == path).FirstOrDefault();
        }

        public List<Event> GetAllByPath(string path)
        {
            return Find(e => e.Path == path).ToList();
        }

        public List<Event> GetAllByPathKey(string pathKey)
        {
            return Find(e => e.PathKey == pathKey).ToList();
        }

        public Event GetByPathAndSyncPath(string path, SyncPathType SyncPath)
        {
            // Path and SyncType must both match exactly; the enum is compared by its name against
            // the stored text.
            return Find(e => e.Path == path && e.SyncType == SyncPath.ToString()).FirstOrDefault();
        }

        public List<Event> GetByPathAndSyncStatus(string pPath, SyncStatus pSyncStatus)
        {
            return Find(e => e.Path == pPath && e.SyncStatus == pSyncStatus.ToString()).ToList();
        }

        public List<Event> GetByIDs(List<string> ids)
        {
            // An empty id list matches no events.
            return Find(e => ids.Contains(e.ID)).ToList();
        }
        #endregion

        public List<Event> GetParentEvents(string path)
        {
            // Matches events on any prefix from GetParentPaths, which includes the path itself, so
            // the event at the path is returned along with its ancestors.
            return Find(o => GetParentPaths(path).Contains(o.Path)).ToList();
        }

        /// <summary>
        /// Splits only on backslashes, skips empty parts and adds each growing prefix: a\b\c gives
        /// a, a\b and a\b\c. A leading or doubled backslash is dropped, a forward-slash path stays
        /// one entry, and an empty string gives an empty list.
        /// </summary>
        public List<string> GetParentPaths(string path)
        {
            List<string> parentPaths = new List<string>();

            string parentPath = "";
            foreach (string pathPart in path.Split('\\'))
            {
                if (pathPart == "") continue;
                parentPath += !String.IsNullOrEmpty(parentPath) ? "\\" + pathPart : pathPart;
                parentPaths.Add(parentPath);
            }

            return parentPaths;
        }

        public bool HasEventForPathAndTypes(List<EventType> eventTypes, string path)
        {
            var paths = GetParentPaths(path);
            // Adding the path again duplicates the last prefix, which does no harm to the Contains
            // test below.
            paths.Add(path);

            var newEventTypes = new List<string>();
            foreach (var evnt in eventTypes)
            {
                newEventTypes.Add(evnt.ToString());
            }

            // Event types are matched by enum name against the stored text; the result is true
            // when at least one event on the path or an ancestor has one of the types.
            return Count(o => newEventTypes.Contains(o.EventType) && paths.Contains(o.Path)) > 0;
        }

        /// <summary>
        /// With pUpdateIfExists true, each info yields one entry through Create at its own Path.
        /// With false, CreateIfNotExists is used and null results are dropped, so the returned list
        /// can be shorter than the input.
        /// </summary>
        public List<Event> Create(IEnumerable<IEventInfo> infoList, bool pUpdateIfExists = true)
        {
            List<Event> events = new List<Event>();
            foreach (IEventInfo info in infoList)
            {
                if (pUpdateIfExists)
                {
                    events.Add(Create(info.Path, info));
                }
                else
                {
                    Event newEvent = CreateIfNotExists(info.Path, info);
                    if (newEvent != null)
                        events.Add(newEvent);
                }
            }
            return events;
        }

        /// <summary>
        /// Applies the same info to every path, using the same update-or-skip rule as the overload
        /// above.
        /// </summary>
        public List<Event> Create(IEnumerable<string> paths, IEventInfo info, bool pUpdateIfExists = true)
        {
            List<Event> events = new List<Event>();
            foreach (string path in paths)
            {
                if (pUpdateIfExists)
                {
                    events.Add(Create(path, info));
                }
                else
                {
                    Event newEvent = CreateIfNotExists(path, info);
                    if (newEvent != null)
                        events.Add(newEvent);
                }
            }
            return events;
        }

    }
}
