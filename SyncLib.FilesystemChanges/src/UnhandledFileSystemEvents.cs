/*
 * Stores, lists and clears unhandled filesystem event records through a client unit of work built
 * from SQLite connection info. Each operation reuses the shared continuous unit of work if
 * OpenContinuousDatabaseConnection has set one; otherwise it creates its own unit of work and
 * disposes it when finished. All access is serialized on one lock object. Failures are logged and
 * rethrown wrapped in EventLoadExceptions or EventSCreateExceptions, keeping the original as the
 * inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Data.Connection;
using IO.filesystem.Watcher;
using Logging;
using DaldeNor;
using SyncLib.Client.DB;
using SyncLib.Client.Replica;

namespace SyncLib.FilesystemChanges
{
    public interface IUnhandledFileSystemEvents
    {
        bool CloseContinuousDatabaseConnection();
        UnhandledFileSystemEvent Create(IFilesystemEvent fsEvent);
        List<UnhandledFileSystemEvent> Create(List<IFilesystemEvent> fsEvents);
        void Dispose();
        List<UnhandledFileSystemEvent> GetAll();
        bool OpenContinuousDatabaseConnection();
        List<UnhandledFileSystemEvent> ClearAllFileSystemEvents();
    }

    public class UnhandledFileSystemEvents : IUnhandledFileSystemEvents
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(UnhandledFileSystemEvents));

        /// <summary>
        /// Non-null between Open and Close. While set, operations reuse it and never dispose it.
        /// </summary>
        protected IClientUnitOfWork continuousDatabaseConnection = null;
        private readonly ISqlLiteInfo databaseConnectionInfo;
        protected bool disposed = false;

        /// <summary>
        /// Guards the shared unit of work and every database operation, so calls on one instance
        /// run one at a time.
        /// </summary>
        private readonly object uowLock = new object();

        public UnhandledFileSystemEvents(ISqlLiteInfo databaseConnectionInfo)
        {
            this.databaseConnectionInfo = databaseConnectionInfo;
        }

        /// <summary>
        /// Returns a <see cref="IClientUnitOfWork"/> based on the saved <see cref="ISqlLiteInfo"/>
        /// </summary>
        protected virtual IClientUnitOfWork GetUnitOfWork()
        {
            // Each call opens a separate unit of work, and the caller owns its disposal.
            return new ClientUnitOfWork(this.databaseConnectionInfo);
        }

        /// <summary>
        /// Returns the continuous <see cref="IClientUnitOfWork"/> unless it is null, else creates a new <see cref="IClientUnitOfWork"/>.
        /// </summary>
        /// <returns>the <see cref="IClientUnitOfWork"/></returns>
        protected IClientUnitOfWork GetPersistentUnitOfWork()
        {
            // Callers already hold uowLock. C# locks are re-entrant, so this nested lock does not
            // deadlock.
            lock (uowLock)
            {
                if (continuousDatabaseConnection != null)
                {
                    return continuousDatabaseConnection;
                }
            }
            return GetUnitOfWork();
        }

        /// <summary>
        /// Creates a new <see cref="IClientUnitOfWork"/> that can be re-used over multiple call to the same <see cref="UnhandledFileSystemEvents"/> untill a call to <see cref="CloseContinuousDatabaseConnection"/>
        /// </summary>
        /// <returns>The <see cref="bool"/> result.</returns>
        public bool OpenContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                // Created under the lock, so a concurrent operation sees either no shared unit of
                // work or the finished one.
                continuousDatabaseConnection = GetUnitOfWork();
                return true;
            }
        }

        /// <summary>
        /// Closes the <see cref="IClientUnitOfWork"/> for which a call to <see cref="OpenContinuousDatabaseConnection"/> was made
        /// </summary>
        /// <returns>the <see cref="bool"/> result. and closes the database context</returns>
        public bool CloseContinuousDatabaseConnection()
        {
            lock (uowLock)
            {
                // Calling this when no shared unit of work is open does nothing and still returns
                // true.
                if (continuousDatabaseConnection != null)
                {
                    continuousDatabaseConnection.Dispose();
                    continuousDatabaseConnection = null;
                }
                return true;
            }
        }

        public List<UnhandledFileSystemEvent> GetAll()
        {
            try
            {
                lock (uowLock)
                {
                    IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
                    // A using on null is allowed and disposes nothing, so only a privately created
                    // unit of work is disposed. ToList inside the block reads every row before
                    // that disposal happens.
                    using ((continuousDatabaseConnection == null) ? unitOfWork : null)
                    {
                        return unitOfWork.UnhandledFileSystemEvents.GetAll().ToList();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Could not get all FileSystem events");
                throw new EventLoadExceptions("Could Get all FileSystem events", e);
            }
        }

        public UnhandledFileSystemEvent Create(IFilesystemEvent fsEvent)
        {
            try
            {
                lock (uowLock)
                {
                    IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
                    using ((continuousDatabaseConnection == null) ? unitOfWork : null)
                    {
                        // Complete is called on the same unit of work after the create and before
                        // any disposal.
                        UnhandledFileSystemEvent result = unitOfWork.UnhandledFileSystemEvents.Create(fsEvent);
                        unitOfWork.Complete();
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error($"Could not create FileSystem event for path {fsEvent.Path}");
                throw new EventSCreateExceptions($"Could Create FileSystem event for path {fsEvent.Path}", e);
            }
        }

        /// <summary>
        /// All events are created in one unit of work with a single Complete after the loop. If any
        /// create throws, Complete is skipped and the error is wrapped. An empty list still calls
        /// Complete and returns an empty result.
        /// </summary>
        public List<UnhandledFileSystemEvent> Create(List<IFilesystemEvent> fsEvents)
        {
            try
            {
                var result = new List<UnhandledFileSystemEvent>();
                lock (uowLock)
                {
                    IClientUnitOfWork unitOfWork = GetPersistentUnitOfWork();
                    using ((continuousDatabaseConnection == null) ? unitOfWork : null)
                    {
                        foreach (var fsEvent in fsEvents)
                        {
                            UnhandledFileSystemEvent toCreate = unitOfWork.UnhandledFileSystemEvents.Create(fsEvent);
                            result.Add(toCreate);
                        }
                        unitOfWork.Complete();
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                log.Error("Could not create FileSystem events");
                throw new EventSCreateExceptions("Could Create FileSystem events", e);
            }
        }

        ~UnhandledFileSystemEvents()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the flag is recorded here. The shared unit of work is released through
        /// CloseContinuousDatabaseConnection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) { return; }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the stored events and returns them, calling Complete before returning.
        /// FileSystemWatcherWrapper.Start uses this to replay and empty the store in one step.
        /// </summary>
        public List<UnhandledFileSystemEvent> ClearAllFileSystemEvents()
        {
            try
            {
                lock (uowLock)
                {
                    IClientUnitOfWork uow = GetPersistentUnitOfWork();
                    using ((continuousDatabaseConnection == null) ? uow : null)
                    {
                        var UnhandledFileSystemEvents = uow.UnhandledFileSystemEvents.ClearUnhandledFileSystemEvents();
                        uow.Complete();

                        return UnhandledFileSystemEvents;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Couldn't clear all FileSystem events", e);
                throw new EventLoadExceptions("Couldn't clear all FileSystem events", e);
            }
        }
    }
}
