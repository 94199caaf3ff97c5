/*
 * Keeps the client's ignored events, one per path and sync type. Each Create overload finds an
 * existing row by exact path and sync type, then either adds a new IgnoredEvent or copies the
 * incoming values onto the existing row. Paths are used as given, without normalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Data;
using DB.Repository;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using IO.Path;

namespace SyncLib.Client.DB
{
    public class IgnoreEventRepository : Repository<IgnoredEvent>, IIgnoreEventRepository
    {
        public IgnoreEventRepository(IBraberiaContext context) : base(context)
        {
        }

        public IgnoredEvent Create(Event @event)
        {
            var result = GetByPathAndSyncPath(@event.Path, @event.GetSyncType());

            if (result == null)
            {
                var ignoredEvent = new IgnoredEvent(@event);
                this.Add(ignoredEvent);
                return ignoredEvent;
            }
            
            result.CloneMembersFrom(@event);
            Update(result);
            return result;
            
        }

        /// <summary>
        /// Adds the passed instance itself when it is new; otherwise its members except the ID are
        /// copied onto the stored row, and the stored row, not the argument, is returned.
        /// </summary>
        public IgnoredEvent Create(IgnoredEvent @event)
        {
            var result = GetByPathAndSyncPath(@event.Path, @event.GetSyncType());

            if (result == null)
            {
                this.Add(@event);
                return @event;
            }
            
            @event.CloneMembersToWithoutID(result);
            Update(result);
            return result;
        }

        /// <summary>
        /// Runs lazily as an iterator: nothing is added or updated until the result is enumerated.
        /// Only newly added rows are yielded, while paths that already exist are updated without
        /// being yielded.
        /// </summary>
        public IEnumerable<IgnoredEvent> Create(List<string> paths, IClientEventInfo info)
            {
                foreach (var path in paths)
                {
                    var entity = GetByPathAndSyncPath(path, info.SyncType);
                    if (entity == null)
                    {
                        // The ignored event is built from a temporary Event, then given this path
                        // and the info's values.
                        var mEvent = new Event(info);
                        var ignoredEvent = new IgnoredEvent(mEvent);
                        ignoredEvent.CloneMembersFrom(path, info);
                        this.Add(ignoredEvent);
                        yield return ignoredEvent;
                    }
                    else
                    {
                        entity.CloneMembersFrom(path,info);
                        Update(entity);
                    }
                }
            }
        

        /// <summary>
        /// Removes the path and every row under it; the separator-terminated prefix keeps "docs2"
        /// out when removing "docs".
        /// </summary>
        public IEnumerable<IgnoredEvent> DeleteRecursive(string relativePath)
        {
            var relativePathWithSeparator = relativePath;
            if (!relativePath.EndsWith($"{System.IO.Path.DirectorySeparatorChar}"))
            {
                relativePathWithSeparator += System.IO.Path.DirectorySeparatorChar;
            }

            var events = Find(e => e.Path.StartsWith(relativePathWithSeparator) || e.Path == relativePath).ToList();
            RemoveRange(events);
            return events;
        }

        public IEnumerable<IgnoredEvent> GetByPath(string path)
        {
            return Find(e => e.Path == path);
        }

        public IEnumerable<IgnoredEvent> GetByPathKey(string pathKey)
        {
            return Find(e => e.PathKey == pathKey);
        }

        public IgnoredEvent GetByPathAndSyncPath(string path, SyncPathType SyncPath)
        {
            return Find(e => e.Path == path && e.SyncType == SyncPath.ToString()).FirstOrDefault();
        }
        
    }
}
