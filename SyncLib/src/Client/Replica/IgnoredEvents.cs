/*
 * Persists ignored events through a client unit of work obtained from IClientUnitOfWorkProvider,
 * wrapping repository calls for lookup, create, add, update, remove, clear and path-based delete.
 * Each method gets its unit of work from GetPersistentUnitOfWork. While a continuous connection is
 * open, that shared instance is reused and left open; otherwise a fresh one comes from the
 * provider and is disposed when the call ends. Writes are committed with Complete on the same unit
 * of work they were made on. Failures are logged and rethrown as EventSaveExceptions or
 * EventUpdateExceptions, except in GetByPath and GetAll, which let repository exceptions pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Repository;
using IO.Path;
using Logging;
using DaldeNor;
using SyncLib.Client.DB;
using SyncLib.DB.Models.Info;
using SyncLib.Client.Replica;
namespace SyncLib.Client.Replica
{
    public  class IgnoredEvents : IIgnoredEvents, IDisposable
    {
        /// <summary>
        /// Shared unit of work set by OpenContinuousDatabaseConnection. While it is non-null, every
        /// method uses it instead of a per-call instance and never disposes it.
        /// </summary>
        protected IClientUnitOfWork continuousDatabaseConnection;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(IgnoredEvents));

        private readonly IClientUnitOfWorkProvider clientUnitOfWorkProvider;
        protected bool disposed;
        /// <summary>
        /// Guards every read and write of continuousDatabaseConnection.
        /// </summary>
        private readonly object uowLock = new object();

        public IgnoredEvents(IClientUnitOfWorkProvider pClientUnitOfWorkProvider)
        {
            clientUnitOfWorkProvider = pClientUnitOfWorkProvider;
        }
        /// <summary>
        /// Virtual so a subclass can supply the unit of work. Both the per-call path and
        /// OpenContinuousDatabaseConnection go through it.
        /// </summary>
        protected virtual IClientUnitOfWork GetUnitOfWork()
        {
            return clientUnitOfWorkProvider.Get();
        }

        /// <summary>
        /// Returns the open continuous connection if there is one; otherwise returns a new unit of
        /// work, which the caller must dispose. The lock covers only the field read, and the
        /// provider call happens outside it.
        /// </summary>
        protected IClientUnitOfWork GetPersistentUnitOfWork()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                    return continuousDatabaseConnection;
            }
            
            return GetUnitOfWork();
        }

        /// <summary>
        /// Always returns true. The new unit of work stays in the field until
        /// CloseContinuousDatabaseConnection disposes it, so every call made in between shares it.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }
        /// <summary>
        /// Disposes and clears the shared unit of work, after which methods go back to one unit of
        /// work per call. With nothing open, it just returns true.
        /// </summary>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                
                return true;
            }
        }
        
         /// <summary>
         /// Concatenates the ignored events stored for each path, in input order. An empty list
         /// gives an empty result, and a path listed twice adds its events twice.
         /// </summary>
         public List<IgnoredEvent> GetFromPaths(List<string> paths)
        {
            
            string relPath = "";
            try
            {

                var result = new List<IgnoredEvent>();
                IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
                // The using resource is the unit of work only when no continuous connection is
                // open. A per-call instance is therefore disposed here, while the shared one stays
                // open. A null resource in a using statement is simply not disposed.
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
       
                         foreach (var path in paths)
                            {
                                 result.AddRange(unitOfWork.IgnoreEvents.GetByPath(path));                    
                            }    
                }

                return result;
                
               
            }
            catch (Exception e)
            {
                log.Error("Could not find ignored event for path " + relPath);
                 throw new EventSaveExceptions("Could not find ignored event for path " + relPath, e);
            }
        }
         /// <summary>
         /// Same as GetFromPaths, but each entry is looked up by path key through GetByPathKey.
         /// </summary>
         public List<IgnoredEvent> GetFromPathKeys(List<string> pathKeyss)
         {
            string relPath = "";
            try
            {

                var result = new List<IgnoredEvent>();
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                            foreach (var path in pathKeyss)
                            {
                                result.AddRange(unitOfWork.IgnoreEvents.GetByPathKey(path));                    
                            }   
                }
                
                        

                return result;
                
               
            }
            catch (Exception e)
            {
                log.Error("Could not find ignored event for path " + relPath);
                 throw new EventSaveExceptions("Could not find ignored event for path " + relPath, e);
            }
         }
         
         /// <summary>
         /// Adds the events and commits. If that throws, the list is split and each part is retried
         /// recursively. A single event that still cannot be added is stored through UpdateRange
         /// instead.
         /// </summary>
         public bool AddRange(List<IgnoredEvent> events)
         {
            
            try
            {
                // An empty list returns true without touching the database. This also ends any
                // recursive call that receives an empty part.
                if (events.Count == 0)
                    return true;
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    var results = 0;
                    try
                    {
                        
                    unitOfWork.IgnoreEvents.AddRange(events);
                    results= unitOfWork.Complete();
                    
                    }catch
                    {
                         // Splitting happens only for two or more events; a lone event falls to
                         // the UpdateRange branch below.
                         if (events.Count > 1)
                        {
                            
                            Exception chunkError = null;
                            // The argument is half the count rounded down, for example 2 for five
                            // events. Each part goes back through AddRange, and so gets its own
                            // unit of work unless a continuous connection is open.
                            foreach (var list in events.ChunkList(events.Count/2))
                            {
                                // The retry's return value is not checked. A failing part's
                                // EventSaveExceptions is held until the other parts are tried,
                                // then rethrown, and the outer catch wraps it again.
                                try
                                {
                                    AddRange(list);
                                }
                                catch (Exception chunkEx)
                                {
                                    chunkError = chunkEx;
                                }
                   
                            }
                            if (chunkError != null)
                                throw chunkError;
                        }
                        else
                        {
                            // Uses the same unit of work whose add failed. If this throws as well,
                            // the outer catch turns it into EventSaveExceptions.
                            unitOfWork.IgnoreEvents.UpdateRange(events);
                            results=unitOfWork.Complete();
                        }
                    }
                
                // A negative count from Complete is reported as false; zero or more is true. After
                // the split path, results stays 0, so the method returns true when no part threw.
                if (results <0)
                    return false;
                return true;

                }
                

            }
            catch (Exception ex)
            {
                // The caught exception is written to the log but is not attached as the inner
                // exception of the thrown EventSaveExceptions.
                log.Error("Could not add a range of events", ex);
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced");
            }
         }
         /// <summary>
         /// Loads the stored rows whose ID appears in the input, copies each caller's event onto
         /// its row with CloneMembersTo, and saves them with one Complete. Input IDs with no stored
         /// row are skipped silently.
         /// </summary>
         public bool UpdateRange(List<IgnoredEvent> events)
         {
           try
            {
                if (events.Count == 0)
                    return true;
                    
                var ids = events.Select(e => e.ID).ToList();
                IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
                using (continuousDatabaseConnection == null ? unitOfWork : null)
                {
                    
                    var dbEvents = unitOfWork.IgnoreEvents.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();

                    foreach (var updateEvent in dbEvents)
                    {
                       
                        // First cannot fail here, because every loaded row was selected by an ID
                        // taken from events. If two inputs share an ID, the first one in the list
                        // wins.
                        events.First(e => e.ID == updateEvent.ID).CloneMembersTo(updateEvent);
                    }
                    unitOfWork.IgnoreEvents.UpdateRange(dbEvents);
                    unitOfWork.Complete();
                }
                return true;

            }
            catch (Exception)
            {
                log.Error("Could not update a range of events");
                throw new EventSaveExceptions("Failed to update a range of events, these nodes cannot be synced");
            }
         }
         /// <summary>
         /// Deletes the stored rows found by ID rather than the passed instances, so objects not
         /// loaded from this unit of work still remove their rows. Unknown IDs are ignored.
         /// </summary>
         public bool RemoveRange(List<IgnoredEvent> events)
         {
            
            try
            {
                if (events.Count == 0)
                    return true;
                
                var ids = events.Select(e => e.ID).ToList();
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    var dbEvents = unitOfWork.IgnoreEvents.Find(dbEvent => ids.Contains(dbEvent.ID)).ToList();
                    unitOfWork.IgnoreEvents.RemoveRange(dbEvents);
                    unitOfWork.Complete();
                }

                return true;

            }
            catch (Exception)
            {
                log.Error("Could not remove a range of events");
                throw new EventSaveExceptions("Failed to remove a range of events, these nodes cannot be synced");
            }
         }
         /// <summary>
         /// Builds one ignored event from each dictionary value, using that value's Path; the keys
         /// are never read.
         /// </summary>
         public List<IgnoredEvent> Create (Dictionary<string,IClientEventInfo> InfoDict)
         {
            
            try
            {
                var eventList = new List<IgnoredEvent>();


                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    
                    foreach (var info in InfoDict)
                    {
                        var newModifyEvent = new IgnoredEvent(info.Value.Path, info.Value);
                        var evnt = unitOfWork.IgnoreEvents.Create(newModifyEvent);
                        // Null results from the repository Create are left out of the returned
                        // list. The other list-returning Create overloads add them as returned.
                        if (evnt != null)
                            eventList.Add(evnt);
                    }
                    unitOfWork.Complete();
                }
                return eventList;

            }
            catch (Exception ex)
            {
                log.Error("Could not add a range of events");
                throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
            }
         }
         /// <summary>
         /// Wraps the event, gives it a fresh GUID string as ID, stores it, and returns what the
         /// repository Create returned once the commit succeeds.
         /// </summary>
         public IgnoredEvent Create(SyncLib.DB.Models.Event  @event)
         {
            
             try
             {
                 IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                 using (continuousDatabaseConnection ==null ? unitOfWork:null)
                 {
                    var ignoredEvent = new IgnoredEvent(@event);
                    ignoredEvent.ID = Guid.NewGuid().ToString();
                    var evnt = unitOfWork.IgnoreEvents.Create(ignoredEvent);
                    unitOfWork.Complete();
                    return evnt;
                 }
                

                
                
             }
             catch (Exception ex)
             {
                 log.Error("Could not add a range of events");
                 throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
             }
         }
         /// <summary>
         /// Each event gets its own new GUID ID. All are committed together by one Complete.
         /// </summary>
         public List<IgnoredEvent> Create(List<SyncLib.DB.Models.Event> events)
         {
            
             try
             {
                var evnts = new List<IgnoredEvent>();
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    foreach (var evnt in events)
                    {
                        var ignoredEvent = new IgnoredEvent(evnt);
                        ignoredEvent.ID = Guid.NewGuid().ToString();
                        var newEvent = unitOfWork.IgnoreEvents.Create(ignoredEvent);
                        evnts.Add(newEvent);

                    }

                    unitOfWork.Complete();
                }
                return evnts;



             }
             catch (Exception ex)
             {
                 log.Error("Could not add a range of events");
                 throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
             }
         }
          /// <summary>
          /// Creates one ignored event per path, all sharing the same info. Neither this overload
          /// nor the info-based ones set ID themselves.
          /// </summary>
          public List<IgnoredEvent> Create (List<string> paths, IClientEventInfo info)
         {

             try
             {
                 var eventList = new List<IgnoredEvent>();
                 IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                 using (continuousDatabaseConnection ==null ? unitOfWork:null)
                 {
                    foreach (var path in paths)
                    {
                        var newModifyEvent = new IgnoredEvent(path, info);
                        var evnt = unitOfWork.IgnoreEvents.Create(newModifyEvent);
                        eventList.Add(evnt);

                    }
                    unitOfWork.Complete();
                 }
               
                 return eventList;

             }
             catch (Exception ex)
             {
                 log.Error("Could not add a range of events");
                 throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
             }
         }
         /// <summary>
         /// Each info is first wrapped in a SyncLib.DB.Models.Event, which is then converted to an
         /// IgnoredEvent. This is the same route the single-event Create takes, but without
         /// assigning a fresh GUID.
         /// </summary>
         public List<IgnoredEvent> Create(List<IClientEventInfo> InfoList)
         {
             try
             {
                 var eventList = new List<IgnoredEvent>();


                 IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                 using (continuousDatabaseConnection ==null ? unitOfWork:null)
                 {
                    foreach (var info in InfoList)
                    {
                        var newModifyEvent = new IgnoredEvent(new SyncLib.DB.Models.Event(info));
                        var evnt = unitOfWork.IgnoreEvents.Create(newModifyEvent);
                        eventList.Add(evnt);
                    }
                    unitOfWork.Complete();
                 }
                

                 return eventList;

             }
             catch (Exception ex)
             {
                 log.Error("Could not add a range of events");
                 throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
             }
         }
         
         /// <summary>
         /// Removes every stored ignored event through the repository Clear, then commits.
         /// </summary>
         public void Clear()
         {
            
             try
             {
                 IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                 using (continuousDatabaseConnection ==null ? unitOfWork:null)
                 {
                    unitOfWork.IgnoreEvents.Clear();
                    unitOfWork.Complete();
                 }
                

             }
             catch (Exception ex)
             {
                 log.Error("Could not add a range of events");
                 throw new EventSaveExceptions("Failed to add a range of events, these nodes cannot be synced", ex);
             }
         }
        /// <summary>
        /// This is an iterator, so no unit of work is obtained until enumeration starts, and
        /// repository errors surface while enumerating. A per-call unit of work is disposed only
        /// when enumeration finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable<IgnoredEvent> GetByPath(string relativePath)
        {
            IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {

                foreach (var dbEvent in unitOfWork.IgnoreEvents.GetByPath(relativePath))
                {
                    yield return dbEvent;
                }
                
            }
            yield break;
        }
        /// <summary>
        /// Delegates the recursive delete to the repository, commits, and returns the repository's
        /// result. Failures become EventUpdateExceptions with the original as inner.
        /// </summary>
        public  IEnumerable<IgnoredEvent> DeleteRecursive(string relativePath)
        {
           
            IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {
                try
                {
                    var res=unitOfWork.IgnoreEvents.DeleteRecursive(relativePath);
                    unitOfWork.Complete();
                return res;
                }
                catch(Exception e)
                {
                    log.Error("Could not delete recursive " + relativePath + ", some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Could not delete recursive " + relativePath + ", some event evens might be invalid",e);
                }
                
                
            }
        }
        public bool Delete(string relativePath)
        {
            IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {
                try
                {
                    // Removes every event stored under exactly this path, then commits once. A
                    // path with no events still commits and returns true.
                    var ign = unitOfWork.IgnoreEvents.GetByPath(relativePath);
                    foreach (var @event in ign)
                    {
                        unitOfWork.IgnoreEvents.Remove(@event);

                    }
                    unitOfWork.Complete();
                return true;
                }
                catch(Exception e)
                {
                    log.Error("Could not delete recursive " + relativePath + ", some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Could not delete recursive " + relativePath + ", some event evens might be invalid",e);
                }
                
                
            }
        }
        /// <summary>
        /// Removes the given instance through the repository and commits. ignoreEvent.Path is read
        /// only when building the error message.
        /// </summary>
        public bool Delete(IgnoredEvent ignoreEvent)
        {
            IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {
                try
                {
                    unitOfWork.IgnoreEvents.Remove(ignoreEvent);
                    unitOfWork.Complete();
                    return true;
                }
                catch(Exception e)
                {
                    log.Error("Could not delete recursive " + ignoreEvent.Path + ", some event evens might be invalid", e);
                    throw new EventUpdateExceptions("Could not delete recursive " + ignoreEvent.Path + ", some event evens might be invalid",e);
                }
            }
            
        }

      
        /// <summary>
        /// Only marks the object as disposed. It does not close an open continuous connection;
        /// CloseContinuousDatabaseConnection must do that.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }
        
        public  void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

      
        
        
        /// <summary>
        /// ToList runs inside the using block, so the query completes before a per-call unit of
        /// work is disposed.
        /// </summary>
        public List<IgnoredEvent> GetAll()
        {
            IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {
                return unitOfWork.IgnoreEvents.GetAll().ToList();
            }
            
        }
        /// <summary>
        /// Matches the entry itself by equality with the lower-cased path, and its children by a
        /// PathKey prefix of slashedRelativePath.
        /// </summary>
        public List<IgnoredEvent> GetEventAndAllChildren(string relativePath)
        {
            IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
            using (continuousDatabaseConnection ==null ? unitOfWork:null)
            {
                
                relativePath = relativePath.ToLower();
                var slashedRelativePath = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(relativePath.ToLower());
                try
                {
                    // ToList forces the query inside the try and before disposal, so query
                    // failures are rethrown as EventUpdateExceptions.
                    return unitOfWork.IgnoreEvents.Find(dbEvent =>
                    dbEvent.PathKey.StartsWith(slashedRelativePath) || dbEvent.PathKey == relativePath).ToList();
                }
                 catch (Exception e)
                {
                log.Error("could not get some event evens might be invalid", e);
                throw new EventUpdateExceptions("Failed to Update a range of events, are invalide",e);
                }
            }
        }

        /// <summary>
        /// The finalizer only runs Dispose(false), which sets the flag and releases nothing.
        /// </summary>
        ~IgnoredEvents()
        {
            Dispose(false);
        }
        
        
    }

    
}
