namespace SyncLib.Client.Replica
{
    /// <summary>
    /// Expose methods to manipulate the ignored events data.
    /// </summary>
    public interface IIgnoredEvents : System.IDisposable
    {
        /// <summary>
        /// Create an IgnoredEvent DB objecty from a provided Filesystem event.
        /// </summary>
        /// <param name="evnt">Event to create a corresponding ignored event from.</param>
        /// <returns>IgnoredEvent object.</returns>
        SyncLib.Client.DB.IgnoredEvent Create(SyncLib.DB.Models.Event evnt);

        /// <summary>
        /// Create a list of IgnoredEvent events from a list of client event information.
        /// </summary>
        /// <param name="InfoList">A list of client event information.</param>
        /// <returns>A list of IgnoredEvent.</returns>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> Create(System.Collections.Generic.List<SyncLib.DB.Models.Info.IClientEventInfo> InfoList);

        /// <summary>
        /// Create a list of ignored events from a dictionary of client event information.
        /// </summary>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> Create(System.Collections.Generic.Dictionary<string, SyncLib.DB.Models.Info.IClientEventInfo> InfoDict);

        /// <summary>
        /// Create a list of ignored events from a list of paths and the shared event information
        /// </summary>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> Create(System.Collections.Generic.List<string> paths, SyncLib.DB.Models.Info.IClientEventInfo info);

        /// <summary>
        /// Create a list of IgnoredEvent DB objects from a list of Filesystem events.
        /// </summary>
        /// <param name = "evnt">References a list of filesystem events.</param>
        /// <returns>Returns a list of ignored events.</returns>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> Create(System.Collections.Generic.List<SyncLib.DB.Models.Event> evnt);

        /// <summary>
        /// Clears the ignored event table.
        /// </summary>
        void Clear();

        /// <summary>
        /// Get all the ignored events.
        /// </summary>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> GetAll();

        /// <summary>
        /// Refresh the ignored events to get events from given paths.
        /// </summary>
        /// <param name="paths">List of paths to get the events of.</param>
        /// <returns>List of events with the given paths.</returns>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> GetFromPaths(System.Collections.Generic.List<string> paths);

        /// <summary>
        /// Returns the ignored events whose path key matches one of the given strings. Unlike
        /// GetFromPaths, the strings are treated as keys rather than as paths, so they are expected
        /// in the stored key form. An empty list gives nothing to match.
        /// </summary>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> GetFromPathKeys(System.Collections.Generic.List<string> paths);

        /// <summary>
        /// Returns the ignored event stored at the given relative path, together with the ignored
        /// events stored beneath that path. The result may be empty if nothing is stored at or
        /// below the path. DeleteRecursive removes events across a path in the same recursive way.
        /// </summary>
        System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> GetEventAndAllChildren(string relativePath);

        /// <summary>
        /// Get a list of ignore events from a relative path.
        /// </summary>
        /// <param name="relativePath">Path to extract ignore events from.</param>
        /// <returns>Return a list of ignored events from a path.</returns>
        System.Collections.Generic.IEnumerable<SyncLib.Client.DB.IgnoredEvent> GetByPath(string relativePath);

        /// <summary>
        /// Delete ignored events from paths.
        /// </summary>
        /// <param name="relativePath"> Relative path of the ignored event.</param>
        /// <returns>list of deleted ignored events.</returns>
        System.Collections.Generic.IEnumerable<SyncLib.Client.DB.IgnoredEvent> DeleteRecursive(string relativePath);

        /// <summary>
        /// Adds a list of events to the database.
        /// </summary>
        /// <param name="events">list of events to add.</param>
        /// <returns>boolean if it worked.</returns>
        bool AddRange(System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> events);

        /// <summary>
        /// Update the given ignored events.
        /// </summary>
        /// <param name="events">Events to update.</param>
        /// <returns>True if the update was successful.</returns>
        bool UpdateRange(System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> events);

        /// <summary>
        /// Removes the given list of ignore events from the table.
        /// </summary>
        /// <param name="events">Events to delete.</param>
        /// <returns>True if the delete was successful.</returns>
        bool RemoveRange(System.Collections.Generic.List<SyncLib.Client.DB.IgnoredEvent> events);

        /// <summary>
        /// Deletes an ignore event from the database with the key as path.
        /// </summary>
        /// <param name="relativePath">path to the ignore event as key to delete.</param>
        /// <returns>true if success.</returns>
        bool Delete(string relativePath);

        /// <summary>
        /// Delete an ignore event from the database with db object.
        /// </summary>
        /// <param name="ignoreEvent">Event to delete.</param>
        /// <returns>True if the delete succeeds otherwise false.</returns>
        bool Delete(SyncLib.Client.DB.IgnoredEvent ignoreEvent);
    }
}
