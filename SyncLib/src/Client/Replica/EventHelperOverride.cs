/*
 * Merges a newly detected event with an earlier pending event for the same path and sync type. It
 * decides whether to queue the new event, cancel the earlier one, or fold the new one into the
 * earlier one. The earlier event is looked up first in the DbEvents snapshot and then in the
 * ProcessedEvents dictionary, which this class edits in place and shares through the descriptor.
 * OverrideEventIfRequired returns its choice as an EventHelperOverrideResult. DeleteEvent and
 * UpdateExistingEventSyncDirection change only ProcessedEvents, never DbEvents.
 */
namespace SyncLib.Client.Replica
{
    using Logging;
    using System;
    using System.Collections.Generic;
    using SyncLib.DB;
    using SyncLib.DB.Models;

    /// <summary>
    /// Event helper override.
    /// </summary>
    public class EventHelperOverride
    {
        private readonly ILog _Log = LogManager.GetClassLogger(typeof(EventHelperOverride));

        /// <summary>
        /// Descriptor checked by the constructor; the methods below read and change its
        /// ProcessedEvents dictionary.
        /// </summary>
        private EventHelperOverrideDesc _desc;

        /// <summary>
        /// Gets the processed events.
        /// </summary>
        /// <value>The processed events.</value>
        public Dictionary<string, Event> ProcessedEvents
        {
            get
            { 
                // Returns the descriptor's own dictionary, so callers see the removals and
                // direction changes made here.
                return _desc.ProcessedEvents;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncLib.Client.Replica.EventHelperOverride"/> class.
        /// </summary>
        /// <param name="desc">Desc.</param>
        public EventHelperOverride(EventHelperOverrideDesc desc)
        {
            // Each descriptor member must be non-null. A null desc itself fails here with
            // NullReferenceException rather than ArgumentException.
            if (desc.EventChanged == null)
            {
                throw new ArgumentException("EventChanged is null");
            }
            if (desc.NewEvents == null)
            {
                throw new ArgumentException("NewEvents is null");
            }
            if (desc.DeletedEvents == null)
            {
                throw new ArgumentException("DeletedEvents is null");
            }
            if (desc.UpdatedEvents == null)
            {
                throw new ArgumentException("UpdatedEvents is null");
            }
            if (desc.ProcessedEvents == null)
            {
                throw new ArgumentException("ProcessedEvents is null");
            }
            if (desc.DbInfo == null)
            {
                throw new ArgumentException("DbInfo is null");
            }
            if (desc.DbEvents == null)
            {
                throw new ArgumentException("DbEvents is null");
            }

            this._desc = desc;
        }

        /// <summary>
        /// Overrides the event if required.
        /// </summary>
        /// <returns>The event if required.</returns>
        /// <param name="pNewEvent">P new event.</param>
        public EventHelperOverrideResult OverrideEventIfRequired(Event pNewEvent)
        {
            // NothingToDo and IsDatabaseEvent both start true; any Add call clears NothingToDo,
            // and setMemoryEvent clears IsDatabaseEvent.
            EventHelperOverrideResult result = new EventHelperOverrideResult();

            Event oldEvent = null;

            //Set old event because of new event type
            if (this._desc.DbEvents.ContainsKey(pNewEvent.Path) && this._desc.DbEvents[pNewEvent.Path].ContainsForKey(pNewEvent.GetSyncType()))
            {
                // The database snapshot wins over memory: a DbEvents entry for this path with the
                // same sync type is taken, and IsDatabaseEvent stays true.
                oldEvent = this._desc.DbEvents[pNewEvent.Path][pNewEvent.GetSyncType()];
            }

            //Look in memory list
            if (oldEvent == null)
            {
                if (this._desc.ProcessedEvents.ContainsKey(pNewEvent.Path))
                {
                    oldEvent = this._desc.ProcessedEvents[pNewEvent.Path];
                    // ProcessedEvents holds one event per path whatever its sync type, so an entry
                    // of another sync type is not a match.
                    if (this._desc.ProcessedEvents[oldEvent.Path].GetSyncType() != pNewEvent.GetSyncType())
                    {
                        oldEvent = null;
                    }
                    else
                    {
                        result.setMemoryEvent();
                    }
                }
            }

            // Only an earlier event whose sync status is None reaches the switch; with no earlier
            // event, or any other status, the new event is queued unchanged.
            if (oldEvent == null || oldEvent.GetSyncStatus() != SyncStatus.None)
            {
                return result.AddNew(pNewEvent);
            }

            EventType newEventType = pNewEvent.GetEventType();

            switch (newEventType)
            {
                case EventType.Rename:
                {
                        // Delete then Rename on the same path and sync type cancels the pending
                        // delete and queues the rename, turned into a Create for a directory.
                        if (oldEvent.GetEventType() == EventType.Delete)
                        {
                            DeleteEvent(oldEvent);
                            result.AddDeleted(oldEvent);

                            if (pNewEvent.GetNodeType() == IO.NodeType.Directory)
                            {
                                pNewEvent.SetEventType(EventType.Create);
                            }

                            return result.AddNew(pNewEvent);
                        }
                    }

                    // Any other earlier event is kept and the rename is dropped; SetNothingToDo
                    // changes nothing, so NothingToDo is still true.
                    return result.SetNothingToDo();

                case EventType.Delete:
                {
                        // Rename then Delete drops the pending rename and reports it as Deleted;
                        // New stays null, so no delete is queued.
                        if (oldEvent.GetEventType() == EventType.Rename)
                        {
                            DeleteEvent(oldEvent);

                            return result.AddDeleted(oldEvent);
                        }

                        // Modified and every other earlier type are replaced: removed, reported as
                        // Deleted, and the delete is queued as New.
                        if (oldEvent.GetEventType() == EventType.Modified)
                        {
                            DeleteEvent(oldEvent);

                            result.AddDeleted(oldEvent);

                            return result.AddNew(pNewEvent);
                        }
                        else
                        {
                            DeleteEvent(oldEvent);

                            result.AddDeleted(oldEvent);

                            return result.AddNew(pNewEvent);
                        }
                    }

                case EventType.Create:
                {
                        // Rename then Create folds the create into the rename: direction becomes
                        // Both, the old event is returned as Updated, and New stays null.
                        if (oldEvent.GetEventType() == EventType.Rename)
                        {
                            //Override old event with new event
                            this.UpdateExistingEventSyncDirection(oldEvent, SyncDirection.Both);

                            // Set on oldEvent as well, because it may come from DbEvents and not
                            // be the object held in ProcessedEvents.
                            oldEvent.SetSyncDirection(SyncDirection.Both);

                            return result.AddUpdated(oldEvent);
                        }
                        else
                        {
                            DeleteEvent(oldEvent);
                            result.AddDeleted(oldEvent);

                            return result.AddNew(pNewEvent);
                        }
                    }

                case EventType.Modified:
                {
                        // A Modified after Create, Rename or Modified keeps the earlier event and
                        // widens its direction to Both; a pending Delete is replaced instead.
                        switch (oldEvent.GetEventType())
                        {
                            case EventType.Create:
                            case EventType.Rename:
                            case EventType.Modified:
                            {
                                    //Override old event with new event
                                    this.UpdateExistingEventSyncDirection(oldEvent, SyncDirection.Both);

                                    oldEvent.SetSyncDirection(SyncDirection.Both);

                                    return result.AddUpdated(oldEvent);
                                }

                            case EventType.Delete:
                            {
                                    DeleteEvent(oldEvent);

                                    // A directory that was deleted and then modified is queued as
                                    // Create.
                                    if (pNewEvent.GetNodeType() == IO.NodeType.Directory)
                                    {
                                        pNewEvent.SetEventType(EventType.Create);
                                    }

                                    result.AddDeleted(oldEvent);

                                    return result.AddNew(pNewEvent);
                                }

                            default:
                                {
                                    DeleteEvent(oldEvent);
                                    result.AddDeleted(oldEvent);

                                    return result.AddNew(pNewEvent);
                                }
                        }
                    }

                default:
                {
                        DeleteEvent(oldEvent);
                        result.AddDeleted(oldEvent);

                        return result.AddNew(pNewEvent);
                    }
            }
        }

        /// <summary>
        /// Deletes the event.
        /// </summary>
        /// <param name="pEvent">P event.</param>
        private void DeleteEvent(Event pEvent)
        {
            // Removal is keyed by path and only drops what ProcessedEvents holds for that path
            // when its sync type matches.
            if (this._desc.ProcessedEvents.ContainsKey(pEvent.Path)
                && this._desc.ProcessedEvents[pEvent.Path].GetSyncType() == pEvent.GetSyncType())
            {
                this._desc.ProcessedEvents.Remove(pEvent.Path);
            }
        }

        /// <summary>
        /// Updates the existing event sync direction.
        /// </summary>
        /// <param name="pEvent">P event.</param>
        /// <param name="pNewSyncDirection">P new sync direction.</param>
        private void UpdateExistingEventSyncDirection(Event pEvent, SyncDirection pNewSyncDirection)
        {
            // Matches by path alone, without the sync-type check DeleteEvent uses; the caller sets
            // the direction on its own reference separately.
            if (this._desc.ProcessedEvents.ContainsKey(pEvent.Path))
            {
                this._desc.ProcessedEvents[pEvent.Path].SetSyncDirection(pNewSyncDirection);
            }
        }
    }
}
