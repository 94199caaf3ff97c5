using DB.Data;
using DB.Repository;
using System;
using System.Collections.Generic;
using SyncLib.DB.Models;

namespace SyncLib.DB.Repository
{
    /// <summary>
    /// The EventRepository
    /// </summary>
    public abstract class EventRepository : Repository<Event>, IEventRepository
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="context">The BraberiaContext</param>
        protected EventRepository(IBraberiaContext context) : base(context)
        {
        }


        /// <summary>
        /// Gets the new Events for a certain workspace
        /// </summary>
        /// <param name="pWorkspaceName">workspacename</param>
        /// <param name="pLocationId">The LocationId</param>
        /// <param name="pFromDate">from_date</param>
        public abstract List<Event> GetNewEvents(string pWorkspaceName, string pLocationId, DateTime pFromDate);
    }
}
