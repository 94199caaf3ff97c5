/*
 * Folds a newly detected event into an earlier pending event for the same path and sync type,
 * choosing to queue it, cancel the earlier one, or merge the two. The earlier event comes from the
 * DbEvents snapshot when present there, otherwise from the ProcessedEvents dictionary. This class
 * edits that dictionary in place and exposes it through ProcessedEvents. OverrideEventIfRequired
 * returns its choice as an EventHelperOverrideResult, and the private helpers change only
 * ProcessedEvents, never DbEvents.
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
    public class EventHelperOverrideNew
    {
        private readonly ILog log = LogManager.GetClassLogger(typeof(EventHelperOverrideNew));

        /// <summary>
        /// Checked descriptor; holders of its ProcessedEvents dictionary see the removals and
        /// direction changes made here.
        /// </summary>
        private EventHelperOverrideDescNew desc;

        /// <summary>
        /// Gets the processed events.
        /// </summary>
        /// <value>The processed events.</value>
        public Dictionary<string, Event> ProcessedEvents
        {
            get
            { 
                return desc.ProcessedEvents;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncLib.Client.Replica.EventHelperOverrideNew"/> class.
        /// </summary>
        /// <param name="desc">Desc.</param>
        public EventHelperOverrideNew(EventHelperOverrideDescNew desc)
        {
            // Every descriptor member must be non-null; a null desc itself throws
            // NullReferenceException here instead.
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
            if (desc.DbEvents == null)
            {
                throw new ArgumentException("DbEvents is null");
            }

            this.desc = desc;
        }

        /// <summary>
        /// Overrides the event if required.
        /// </summary>
        /// <returns>The event if required.</returns>
        /// <param name="pNewEvent">P new event.</param>
        public EventHelperOverrideResult OverrideEventIfRequired(Event pNewEvent)
        {
            // NothingToDo and IsDatabaseEvent both start true; any Add call clears NothingToDo.
            EventHelperOverrideResult result = new EventHelperOverrideResult();

            Event oldEvent = null;

            //Set old event because of new event type
            if (this.desc.DbEvents.ContainsKey(pNewEvent.Path) && this.desc.DbEvents[pNewEvent.Path].ContainsForKey(pNewEvent.GetSyncType()))
            {
                // A matching DbEvents entry is used first and leaves IsDatabaseEvent true.
                oldEvent = this.desc.DbEvents[pNewEvent.Path][pNewEvent.GetSyncType()];
            }

            //Look in memory list
            if (oldEvent == null)
            {
                if (this.desc.ProcessedEvents.ContainsKey(pNewEvent.Path))
                {
                    oldEvent = this.desc.ProcessedEvents[pNewEvent.Path];
                    // ProcessedEvents keeps one event per path, so an entry of another sync type
                    // is ignored and the memory lookup finds nothing.
                    if (this.desc.ProcessedEvents[oldEvent.Path].GetSyncType() != pNewEvent.GetSyncType())
                    {
                        oldEvent = null;
                    }
                    else
                    {
                        result.setMemoryEvent();
                    }
                }
            }

            // Only an earlier event whose sync status is None is merged; otherwise, or when none
            // was found, the new event is queued unchanged.
            if (oldEvent == null || oldEvent.GetSyncStatus() != SyncStatus.None)
            {
                return result.AddNew(pNewEvent);
            }

            // Read under the names the indexer stores and the handlers carry (New, DataUpdated, Deleted); they were read
            // as Create/Modified/Delete, which the indexer never writes.
            EventType newEventType = pNewEvent.GetEventType();

            switch (newEventType)
            {
                case EventType.Rename:
                {
                        // Deleted then Rename cancels the pending delete and queues the rename, as
                        // New when the node is a directory.
                        if (oldEvent.GetEventType() == EventType.Deleted)
                        {
                            DeleteEvent(oldEvent);
                            result.AddDeleted(oldEvent);

                            if (pNewEvent.GetNodeType() == IO.NodeType.Directory)
                            {
                                pNewEvent.SetEventType(EventType.New);
                            }

                            return result.AddNew(pNewEvent);
                        }
                    }

                    // Any other earlier event stays as it is and the rename is dropped;
                    // SetNothingToDo alters nothing, so NothingToDo remains true.
                    return result.SetNothingToDo();

                case EventType.Deleted:
                {
                        EventType oldEventType = oldEvent.GetEventType();

                        // Whatever the earlier event was, a Rename included, it is removed and
                        // reported, and the delete is queued, so Deleted and New are both set.
                        DeleteEvent(oldEvent);

                        result.AddDeleted(oldEvent);

                        return result.AddNew(pNewEvent);
                    }

                case EventType.New:
                {
                        // Rename then New merges into the rename with direction Both, returned as
                        // Updated with New left null.
                        if (oldEvent.GetEventType() == EventType.Rename)
                        {
                            //Override old event with new event
                            this.UpdateExistingEventSyncDirection(oldEvent, SyncDirection.Both);

                            // Also set on the held event, which may come from DbEvents and not be
                            // the object in ProcessedEvents.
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

                case EventType.DataUpdated:
                {
                        // A data update after New, Rename or DataUpdated keeps the earlier event
                        // and widens its direction to Both; a pending Deleted is replaced instead.
                        switch (oldEvent.GetEventType())
                        {
                            case EventType.New:
                            case EventType.Rename:
                            case EventType.DataUpdated:
                            {
                                    //Override old event with new event
                                    this.UpdateExistingEventSyncDirection(oldEvent, SyncDirection.Both);

                                    oldEvent.SetSyncDirection(SyncDirection.Both);

                                    return result.AddUpdated(oldEvent);
                                }

                            case EventType.Deleted:
                            {
                                    DeleteEvent(oldEvent);

                                    // A deleted directory that then gets a data update is queued
                                    // as New.
                                    if (pNewEvent.GetNodeType() == IO.NodeType.Directory)
                                    {
                                        pNewEvent.SetEventType(EventType.New);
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

                // New event types not listed above replace the earlier event outright.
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
            // Keyed by path, so the in-memory event for this path is dropped only when its sync
            // type matches.
            if (this.desc.ProcessedEvents.ContainsKey(pEvent.Path)
                && this.desc.ProcessedEvents[pEvent.Path].GetSyncType() == pEvent.GetSyncType())
            {
                this.desc.ProcessedEvents.Remove(pEvent.Path);
            }
        }

        /// <summary>
        /// Updates the existing event sync direction.
        /// </summary>
        /// <param name="pEvent">P event.</param>
        /// <param name="pNewSyncDirection">P new sync direction.</param>
        private void UpdateExistingEventSyncDirection(Event pEvent, SyncDirection pNewSyncDirection)
        {
            // Matches by path only, without the sync-type check that DeleteEvent applies.
            if (this.desc.ProcessedEvents.ContainsKey(pEvent.Path))
            {
                this.desc.ProcessedEvents[pEvent.Path].SetSyncDirection(pNewSyncDirection);
            }
        }
    }
}
