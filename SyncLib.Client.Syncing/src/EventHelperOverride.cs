/*
 * Merges a newly detected change event with a still-pending event for the same path and sync type,
 * so that only one effective action per path goes on to the sync. The pending event is looked up
 * first in the database events and then in the in-memory processed set. The descriptor's
 * ProcessedEvents dictionary is shared with the caller and is edited in place when a pending event
 * is dropped or redirected. The outcome comes back as an EventHelperOverrideResult that names the
 * event to add, the pending event to drop, or the pending event that was updated.
 */
using IO;
using SyncLib.DB;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;

using _l = Logging;

namespace SyncLib.Client.Syncing
{
    public class EventHelperOverride
    {
        #region constructor

        /// <summary>
        /// The ProcessedEvents dictionary reached through this descriptor is the caller's own.
        /// Removals and direction changes made here are therefore visible to the caller.
        /// </summary>
        private EventHelperOverrideDesc _desc;

        public Dictionary<string, Event> ProcessedEvents
        {
            get { return _desc.ProcessedEvents; }
        }

        public EventHelperOverride(EventHelperOverrideDesc desc)
        {
            // Rejects a descriptor with any collection or DbInfo left null, so the lookups below
            // need no null checks.
            if (desc.EventChanged == null) throw new ArgumentException("EventChanged is null");
            if (desc.NewEvents == null) throw new ArgumentException("NewEvents is null");
            if (desc.DeletedEvents == null) throw new ArgumentException("DeletedEvents is null");
            if (desc.UpdatedEvents == null) throw new ArgumentException("UpdatedEvents is null");
            if (desc.ProcessedEvents == null) throw new ArgumentException("ProcessedEvents is null");
            if (desc.DbInfo == null) throw new ArgumentException("DbInfo is null");
            if (desc.DbEvents == null) throw new ArgumentException("DbEvents is null");
            _desc = desc;
        }

        #endregion constructor
        
        #region override logic to support local changes

        /// <summary>
        /// Example: the processed set holds a processable Deleted event for file a.txt, and a
        /// Created event with the same sync type arrives for a.txt. The old event is removed from
        /// the processed set and returned as Deleted. The new event is changed to Updated in place
        /// and returned as New, so GetProcessedEvent yields the Updated event.
        /// </summary>
        public EventHelperOverrideResult OverrideEventIfRequired(Event pNewEvent)
        {
            EventHelperOverrideResult result = new EventHelperOverrideResult();
            Event pSameProcessableEvent = null;

            //find event in database
            if (_desc.DbEvents.ContainsKey(pNewEvent.Path) && _desc.DbEvents[pNewEvent.Path].ContainsForKey(pNewEvent.GetSyncType()))
            {
                // The database map is keyed by path and then by sync type, so an event of another
                // sync type on the same path does not match here.
                pSameProcessableEvent = _desc.DbEvents[pNewEvent.Path][pNewEvent.GetSyncType()];
            }

            //find event already processed
            //this is the case when the sync engine is sychronous
            //that means el events are processed not asynchron and to scheduling
            if (pSameProcessableEvent == null && _desc.ProcessedEvents.ContainsKey(pNewEvent.Path))
            {
                // The processed set holds only one event per path. A match of a different sync
                // type is discarded. A match of the same type marks the result as coming from
                // memory rather than from the database.
                pSameProcessableEvent = _desc.ProcessedEvents[pNewEvent.Path];
                if (_desc.ProcessedEvents[pSameProcessableEvent.Path].GetSyncType() != pNewEvent.GetSyncType()) pSameProcessableEvent = null;
                else
                {
                    result.setMemoryEvent();
                }
            }

            //no event in db or in processing found
            if (pSameProcessableEvent == null || pSameProcessableEvent.GetSyncStatus() != SyncStatus.Processable)
            {
                // A new event with no pending counterpart, or whose counterpart is no longer
                // processable, passes through unchanged as New.
                return result.AddNew(pNewEvent);
            }

            switch (pNewEvent.GetEventType())
            {
                case EventType.Created:
                    {
                        // A Created event after a pending Deleted cancels the delete. A Created
                        // event on top of any other pending event leaves the pending one untouched
                        // and returns a result with nothing to do.
                        if (pSameProcessableEvent.GetEventType() == EventType.Deleted)
                        {
                            
                            DeleteEvent(pSameProcessableEvent);
                            result.AddDeleted(pSameProcessableEvent);

                            // A file that was deleted and created again is treated as updated
                            if (pNewEvent.GetNodeType() == NodeType.File)
                            {
                                // Directories keep the Created type, so the folder is created
                                // again rather than updated.
                                pNewEvent.SetEventType(EventType.Updated);
                            }

                            return result.AddNew(pNewEvent);
                        }
                        //nothing to do
                        else return result.SetNothingToDo();
                    }
                case EventType.Deleted:
                    {
                        // A Deleted event after a pending Created cancels both. The creation is
                        // dropped, and because nothing is added as New, the delete is not passed
                        // on either.
                        if (pSameProcessableEvent.GetEventType() == EventType.Created)
                        {
                            // A pending creation is simply dropped
                            DeleteEvent(pSameProcessableEvent);
                            return result.AddDeleted(pSameProcessableEvent);
                        }
                      
                        // All actions should be replaced by a delete event
                        DeleteEvent(pSameProcessableEvent);
                        result.AddDeleted(pSameProcessableEvent);
                        return result.AddNew(pNewEvent);
                    }
                case EventType.Updated:
                    {
                        switch (pSameProcessableEvent.GetEventType())
                        {
                            case EventType.Created:
                                {
                                    // An update to a pending creation keeps the creation and only
                                    // marks its direction NotImportant. The direction is set on
                                    // the processed-set entry for the path and also on the matched
                                    // event, because the match may come from the database map
                                    // instead of the processed set.
                                    UpdateExistingEventSyncDirection(pSameProcessableEvent, SyncDirection.NotImportant);
                                    pSameProcessableEvent.SetSyncDirection(SyncDirection.NotImportant);
                                    return result.AddUpdated(pSameProcessableEvent);
                                }
                            default:
                                {
                                    // Any other pending event is dropped, and the update takes its
                                    // place.
                                    DeleteEvent(pSameProcessableEvent);
                                    result.AddDeleted(pSameProcessableEvent);
                                    return result.AddNew(pNewEvent);
                                }
                        }
                    }
                case EventType.Disconnect:
                    {
                        switch (pSameProcessableEvent.GetEventType())
                        {
                            case EventType.Updated:
                            case EventType.Created:
                            case EventType.Disconnect:
                                {
                                    // A disconnect that follows a pending create, update or
                                    // disconnect is absorbed the same way: the pending event stays
                                    // and its direction becomes NotImportant.
                                    UpdateExistingEventSyncDirection(pSameProcessableEvent, SyncDirection.NotImportant);
                                    pSameProcessableEvent.SetSyncDirection(SyncDirection.NotImportant);
                                    return result.AddUpdated(pSameProcessableEvent);
                                }
                            case EventType.Deleted:
                                {
                                    // For a Deleted event followed by a disconnect, the delete is
                                    // dropped and, for a file, the disconnect is passed on as an
                                    // update.
                                    DeleteEvent(pSameProcessableEvent);
                                    if (pNewEvent.GetNodeType() == NodeType.File)
                                    {
                                        // A file that was deleted and disconnected is treated as updated
                                        pNewEvent.SetEventType(EventType.Updated);
                                    }
                                    result.AddDeleted(pSameProcessableEvent);
                                    return result.AddNew(pNewEvent);
                                }
                            default:
                                {
                                    DeleteEvent(pSameProcessableEvent);
                                    result.AddDeleted(pSameProcessableEvent);
                                    return result.AddNew(pNewEvent);
                                }
                        }
                    }
                default:
                    {
                        // Any other new event type replaces the pending event.
                        DeleteEvent(pSameProcessableEvent);
                        result.AddDeleted(pSameProcessableEvent);
                        return result.AddNew(pNewEvent);
                    }
            }
        }

        /// <summary>
        /// Removing a path that is not in the processed set, or holds another sync type, does nothing.
        /// </summary>
        private void DeleteEvent(Event pEvent)
        {
            // Only the processed set is changed here. A matched event that came from the database
            // map is reported to the caller through the result's Deleted instead.
            if (_desc.ProcessedEvents.ContainsKey(pEvent.Path) && _desc.ProcessedEvents[pEvent.Path].GetSyncType() == pEvent.GetSyncType())
            {
                _desc.ProcessedEvents.Remove(pEvent.Path);
            }
        }

        /// <summary>
        /// Changes the direction of whatever event the processed set holds for the path, without
        /// checking its sync type. Does nothing when the path is absent.
        /// </summary>
        private void UpdateExistingEventSyncDirection(Event pEvent, SyncDirection pNewSyncDirection)
        {
            if (_desc.ProcessedEvents.ContainsKey(pEvent.Path))
            {
                _desc.ProcessedEvents[pEvent.Path].SetSyncDirection(pNewSyncDirection);
            }
        }

        readonly _l.ILog _Log = _l.LogManager.GetClassLogger(typeof(EventHelperOverride));
        
        #endregion override logic to support local changes
    }
}
