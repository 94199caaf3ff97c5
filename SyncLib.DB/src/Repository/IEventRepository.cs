/*
 * Event store whose GetNewEvents filters by workspace, location and a start date.
 */
using System;
using System.Collections.Generic;
using DB.Repository;
using SyncLib.DB.Models;
using IO;

namespace SyncLib.DB.Repository
{
    public interface IEventRepository : IRepository<Event>
    {
        List<Event> GetNewEvents(string pWorkspaceName, string pLocationId, DateTime pFromDate);
    }
}
