namespace SyncLib.Client.Replica
{
    using Logging;
    using SyncLib.DB;
    using SyncLib.DB.Models;

    /// <summary>
    /// Event helper override result.
    /// </summary>
    public class EventHelperOverrideResult
    {
        /// <summary>
        /// Gets the new.
        /// </summary>
        /// <value>The new.</value>
        public Event New { get; private set; }
        /// <summary>
        /// Gets the deleted.
        /// </summary>
        /// <value>The deleted.</value>
        public Event Deleted { get; private set; }
        /// <summary>
        /// Gets the updated.
        /// </summary>
        /// <value>The updated.</value>
        public Event Updated { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is database event.
        /// </summary>
        /// <value><c>true</c> if this instance is database event; otherwise, <c>false</c>.</value>
        public bool IsDatabaseEvent { get; private set; } = true;
        /// <summary>
        /// Gets a value indicating whether this instance nothing to do.
        /// </summary>
        /// <value><c>true</c> if this instance nothing to do; otherwise, <c>false</c>.</value>
        public bool NothingToDo { get; private set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncLib.Client.Replica.EventHelperOverrideResult"/> class.
        /// </summary>
        public EventHelperOverrideResult()
        {
            this.Reset();
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        private void Reset()
        {
            // IsDatabaseEvent is not reset here, so it keeps its initializer value of true.
            this.New = null;
            this.Deleted = null;
            this.Updated = null;
            this.NothingToDo = true;
        }

        /// <summary>
        /// Sets the nothing to do.
        /// </summary>
        /// <returns>The nothing to do.</returns>
        public EventHelperOverrideResult SetNothingToDo()
        {
            // Returns the instance unchanged, so NothingToDo keeps its default of true.
            return this;
        }

        /// <summary>
        /// Adds the new.
        /// </summary>
        /// <returns>The new.</returns>
        /// <param name="evnt">Evnt.</param>
        public EventHelperOverrideResult AddNew(Event evnt)
        {
            this.NothingToDo = false;
            this.New = evnt;

            return this;
        }

        /// <summary>
        /// Adds the deleted.
        /// </summary>
        /// <returns>The deleted.</returns>
        /// <param name="evnt">Evnt.</param>
        public EventHelperOverrideResult AddDeleted(Event evnt)
        {
            this.NothingToDo = false;
            this.Deleted = evnt;

            return this;
        }

        /// <summary>
        /// Adds the updated.
        /// </summary>
        /// <returns>The updated.</returns>
        /// <param name="evnt">Evnt.</param>
        public EventHelperOverrideResult AddUpdated(Event evnt)
        {
            this.NothingToDo = false;
            this.Updated = evnt;

            return this;
        }

        /// <summary>
        /// Sets the memory event.
        /// </summary>
        public void setMemoryEvent()
        {
            this.IsDatabaseEvent = false;
        }

        /// <summary>
        /// Gets the processed event.
        /// </summary>
        /// <returns>The processed event.</returns>
        public Event GetProcessedEvent()
        {
            if (this.New != null)
            {
                return this.New;
            }

            if (this.Deleted != null)
            {
                return this.Deleted;
            }

            if (this.Updated != null)
            {
                return this.Updated;
            }

            return null;
        }
    }
}
