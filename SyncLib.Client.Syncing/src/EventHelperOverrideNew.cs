/*
 * Performs the same merge of a new change event with a pending event of the same path and sync
 * type as EventHelperOverride, using the same lookup order and the same shared ProcessedEvents
 * dictionary. It differs in two places. The descriptor's DbInfo is not required. A new Deleted
 * event always replaces the pending event, even a pending Created, so the delete is still passed
 * on. For example, a pending Created for b.txt followed by a Deleted yields Deleted set to the
 * creation and New set to the delete.
 */
using IO;
using SyncLib.DB;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;

using _l = Logging;

namespace SyncLib.Client.Syncing
{
	public class EventHelperOverrideNew
	{
		#region constructor

		/// <summary>
		/// This descriptor's ProcessedEvents dictionary is shared with the caller and is changed in
		/// place by DeleteEvent and UpdateExistingEventSyncDirection.
		/// </summary>
		private EventHelperOverrideDescNew desc;

		public Dictionary<string, Event> ProcessedEvents
		{
			get { return desc.ProcessedEvents; }
		}

		private readonly _l.ILog log = _l.LogManager.GetClassLogger(typeof(EventHelperOverrideNew));

		public EventHelperOverrideNew(EventHelperOverrideDescNew desc)
		{

			// Every collection the merge reads must be present. DbInfo is not checked, because
			// this class never reads it.
			if (desc.EventChanged == null) throw new ArgumentException("EventChanged is null");
			if (desc.NewEvents == null) throw new ArgumentException("NewEvents is null");
			if (desc.DeletedEvents == null) throw new ArgumentException("DeletedEvents is null");
			if (desc.UpdatedEvents == null) throw new ArgumentException("UpdatedEvents is null");
			if (desc.ProcessedEvents == null) throw new ArgumentException("ProcessedEvents is null");
			if (desc.DbEvents == null) throw new ArgumentException("DbEvents is null");
			this.desc = desc;
		}

		#endregion constructor

		#region override logic to support local changes

		public EventHelperOverrideResult OverrideEventIfRequired(Event pNewEvent)
		{
			EventHelperOverrideResult result = new EventHelperOverrideResult();
			Event sameProcessableEvent = null;

			//find event in database
			if (desc.DbEvents.ContainsKey(pNewEvent.Path) && desc.DbEvents[pNewEvent.Path].ContainsForKey(pNewEvent.GetSyncType()))
			{
				// The lookup is by path and then by sync type, so a pending event of another sync
				// type is not considered.
				sameProcessableEvent = desc.DbEvents[pNewEvent.Path][pNewEvent.GetSyncType()];
			}

			//find event already processed
			//this is the case when the sync engine is sychronous
			//that means el events are processed not asynchron and to scheduling
			if (sameProcessableEvent == null && desc.ProcessedEvents.ContainsKey(pNewEvent.Path))
			{
				// A processed entry for the path counts only when its sync type matches. In that
				// case the result is flagged as an in-memory event.
				sameProcessableEvent = desc.ProcessedEvents[pNewEvent.Path];
				if (desc.ProcessedEvents[sameProcessableEvent.Path].GetSyncType() != pNewEvent.GetSyncType())
				{ 
					sameProcessableEvent = null;
					
				}
				else
				{
					result.setMemoryEvent();
				}
			}

			//no event in db or in processing found
			if (sameProcessableEvent == null || sameProcessableEvent.GetSyncStatus() != SyncStatus.Processable)
			{
				// Without a processable counterpart, the new event is added as it is.
				return result.AddNew(pNewEvent);
			}
			
			switch (pNewEvent.GetEventType())
			{
				case EventType.Created:
					{
						// Only a pending Deleted is overridden by a creation. With any other
						// pending type the result reports nothing to do.
						if (sameProcessableEvent.GetEventType() == EventType.Deleted)
						{
							
							DeleteEvent(sameProcessableEvent);
							result.AddDeleted(sameProcessableEvent);
							
							// A file that was deleted and created again is treated as updated
							if (pNewEvent.GetNodeType() == NodeType.File)
							{
								pNewEvent.SetEventType(EventType.Updated);
							}

							return result.AddNew(pNewEvent);
						}
						//nothing to do
						else return result.SetNothingToDo();
					}
				case EventType.Deleted:
					{
						// All actions should be replaced by a delete event
						DeleteEvent(sameProcessableEvent);
						// Unlike EventHelperOverride, a pending Created is not special-cased here.
						result.AddDeleted(sameProcessableEvent);
						return result.AddNew(pNewEvent);
					}
				case EventType.Updated:
					{
						switch (sameProcessableEvent.GetEventType())
						{
							case EventType.Created:
								{
									// Marks the pending creation NotImportant on both the
									// processed entry and the matched event, because the match may
									// have come from the database map.
									UpdateExistingEventSyncDirection(sameProcessableEvent, SyncDirection.NotImportant);
									sameProcessableEvent.SetSyncDirection(SyncDirection.NotImportant);
									return result.AddUpdated(sameProcessableEvent);
								}
							default:
								{
									DeleteEvent(sameProcessableEvent);
									result.AddDeleted(sameProcessableEvent);
									return result.AddNew(pNewEvent);
								}
						}
					}
				case EventType.Disconnect:
					{
						switch (sameProcessableEvent.GetEventType())
						{
							case EventType.Updated:
							case EventType.Created:
							case EventType.Disconnect:
								{
									// A disconnect after a pending create, update or disconnect
									// keeps the pending event and only changes its direction.
									UpdateExistingEventSyncDirection(sameProcessableEvent, SyncDirection.NotImportant);
									sameProcessableEvent.SetSyncDirection(SyncDirection.NotImportant);
									return result.AddUpdated(sameProcessableEvent);
								}
							case EventType.Deleted:
								{
									// The pending delete is dropped, and for a file the disconnect
									// goes on as an update.
									DeleteEvent(sameProcessableEvent);
									if (pNewEvent.GetNodeType() == NodeType.File)
									{
										// A file that was deleted and disconnected is treated as updated
										pNewEvent.SetEventType(EventType.Updated);
									}
									result.AddDeleted(sameProcessableEvent);
									return result.AddNew(pNewEvent);
								}
							default:
								{
									DeleteEvent(sameProcessableEvent);
									result.AddDeleted(sameProcessableEvent);
									return result.AddNew(pNewEvent);
								}
						}
					}
				default:
					{
						// Any other event type replaces the pending event.
						DeleteEvent(sameProcessableEvent);
						result.AddDeleted(sameProcessableEvent);
						return result.AddNew(pNewEvent);
					}
			}
		}

		private void DeleteEvent(Event pEvent)
		{
			// Removes the processed entry only when both path and sync type match.
			if (desc.ProcessedEvents.ContainsKey(pEvent.Path) && desc.ProcessedEvents[pEvent.Path].GetSyncType() == pEvent.GetSyncType())
			{
				desc.ProcessedEvents.Remove(pEvent.Path);
			}
		}

		private void UpdateExistingEventSyncDirection(Event pEvent, SyncDirection pNewSyncDirection)
		{
			// Redirects the processed entry for the path whatever its sync type. Does nothing if
			// the path is absent.
			if (desc.ProcessedEvents.ContainsKey(pEvent.Path))
			{
				desc.ProcessedEvents[pEvent.Path].SetSyncDirection(pNewSyncDirection);
			}
		}

		#endregion override logic to support local changes
	}
}
