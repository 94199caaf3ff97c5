using System.Collections.Generic;
using SyncLib.Client.DB;
using SyncLib.DB.Models;

namespace SyncLib.Client.Replica
{
    using Event = SyncLib.DB.Models.Event;
    /// <remarks>
    /// Brief: SyncLib_Client_Replica_IUnhandledEvents interface specifies the methods and properties of SyncLib 
    /// Replica unhandled events.
    /// </remarks>
    public interface IUnhandledEvents
    {
        /// <summary>
        /// Deletes all the unhandled events for all workspaces.
        /// </summary>
        /// <returns>List of UnhandledEvent objects deleted.</returns>
        List<UnhandledEvent> ClearAllUnhandledEvents();

        /// <summary>
        /// Command for closing the database connection for continuous events.
        /// </summary>
        /// <returns>True if the database connection is successfully closed; otherwise, false.</returns>
        bool CloseContinuousDatabaseConnection();

        /// <summary>
        /// Insert a new UnhandledEvent into the database.
        /// </summary>
        /// <param name="evnt">Base Event on which this event should be saved.</param>
        /// <returns>Returns a UnhandledEvent object base on this Event.</returns>
        UnhandledEvent Create(Event evnt);

        /// <summary>
        /// Insert a list of UnhandledEvents into the database.
        /// </summary>
        /// <param name="events">List of Events on which the UnhandledEvents should be based on.</param>
        /// <returns>List of UnhandledEvent objects added.</returns>
        List<UnhandledEvent> Create(List<Event> events);

        /// <summary>
        /// Release any resources held by the database connection for continuous events.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Get all the UnhandledEvent for all the workspaces.
        /// </summary>
        /// <returns>List of UnhandledEvent.</returns>
        List<UnhandledEvent> GetAll();

        /// <summary>
        /// Commmand for opening the database connection to the user archive database for continuous
        /// events.
        /// </summary>
        bool OpenContinuousDatabaseConnection();
    }
}
