/*
 * Stores unhandled events through a client unit of work, offering read-all, single and bulk
 * create, and clear-all. It uses the same connection scheme as IgnoredEvents. An open continuous
 * connection is reused by every method and left open; otherwise each call takes a unit of work
 * from the provider and disposes it when done. Failures are logged and rethrown as a plain
 * Exception that carries the original as inner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Repository;
using Logging;
using SyncLib.Client.DB;

namespace SyncLib.Client.Replica
{
    public class UnhandledEvents: IUnhandledEvents
    {
        /// <summary>
        /// Set by OpenContinuousDatabaseConnection and cleared by
        /// CloseContinuousDatabaseConnection, always under uowLock.
        /// </summary>
        protected IClientUnitOfWork continuousDatabaseConnection;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(UnhandledEvents));

        private readonly IClientUnitOfWorkProvider clientUnitOfWorkProvider;
        protected bool disposed;
        private readonly object uowLock = new object();

        public UnhandledEvents(IClientUnitOfWorkProvider pClientUnitOfWorkProvider)
        {
            clientUnitOfWorkProvider = pClientUnitOfWorkProvider;
        }
        protected virtual IClientUnitOfWork GetUnitOfWork()
        {
            return clientUnitOfWorkProvider.Get();
        }

        /// <summary>
        /// Returns the shared unit of work if one is open; otherwise returns a fresh one, which the
        /// calling method disposes through its using block.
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
        /// Always returns true. Later calls share the opened unit of work until
        /// CloseContinuousDatabaseConnection disposes it.
        /// </summary>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }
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
        /// ToList materialises the rows inside the using block, so a per-call unit of work is still
        /// alive while they are read.
        /// </summary>
        public List<UnhandledEvent> GetAll()
        {
            try
            {
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                // When a continuous connection is open, the using resource is null and nothing is
                // disposed.
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    return unitOfWork.UnhandledEvents.GetAll().ToList();
                }
                
            }catch(Exception e)
            {
                log.Error("Could not get all unhandlled events");
                throw new Exception("Could not get all unhandlled events", e);
            }
            
        }

        /// <summary>
        /// Wraps the event in an UnhandledEvent, stores it, commits, and returns what the
        /// repository Create returned.
        /// </summary>
        public UnhandledEvent Create(SyncLib.DB.Models.Event evnt)
        {
            try
            {
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    var handld = unitOfWork.UnhandledEvents.Create(new UnhandledEvent(evnt));
                    unitOfWork.Complete();
                    return handld;
                }
                
            }catch(Exception e)
            {
                log.Error("Could not create unhandled event " + evnt.Path);
                throw new Exception("Could not create unhandled event " + evnt.Path, e);
            }
        }
        /// <summary>
        /// Converts all events up front, hands the whole list to the repository in one call, and
        /// commits once. The returned list holds whatever that call produced.
        /// </summary>
        public List<UnhandledEvent> Create(List<SyncLib.DB.Models.Event> events)
        {
            try
            {
                var uevents = new List<UnhandledEvent>();
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    uevents.AddRange(unitOfWork.UnhandledEvents.Create(events
                    .Select(evnt => new UnhandledEvent(evnt)).ToList()));
                    unitOfWork.Complete();
                }
                return uevents;
                
            }catch(Exception e)
            {
                log.Error("Could not create unhandled events ");
                throw new Exception("Could not create unhandled events ", e);
            }

        }

        /// <summary>
        /// The finalizer and Dispose only set the disposed flag; closing the continuous connection
        /// is left to CloseContinuousDatabaseConnection.
        /// </summary>
        ~UnhandledEvents()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears through the repository, commits, and returns the list the repository reported as
        /// cleared.
        /// </summary>
        public List<UnhandledEvent> ClearAllUnhandledEvents()
        {
            try
            {
                IClientUnitOfWork unitOfWork=GetPersistentUnitOfWork();
                using (continuousDatabaseConnection ==null ? unitOfWork:null)
                {
                    var clearedEvents= unitOfWork.UnhandledEvents.ClearUnhandledEvents();
                    unitOfWork.Complete();
                    return clearedEvents;
                }
            }
            catch (Exception e)
            {
                log.Error("Could not clear all unhandled events");
                throw new Exception("Could not clear all unhandled events", e);
            }
        }
    }
}
