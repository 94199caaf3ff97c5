/*
 * Contract for a store of sync event records, covering connection control, inserts, updates,
 * deletes, batch calls, reads and two per-path repair calls. Records are selected by relative
 * path, path key, sync status, sync path type or recursive mode. It extends IDisposable, so
 * whoever holds an implementation should dispose it when done. Single-record changes report
 * success as a bool, while multi-item creates and most deletes return lists of events.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SyncLib.DB;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;

namespace SyncLib.Event
{
   public interface IReplicaEvents : IDisposable
   {
      #region DataBase Events

      /// <summary>
      /// Open and close are declared as a pair, and each reports its outcome as a bool.
      /// </summary>
      bool CloseContinuousDatabaseConnection();
      bool OpenContinuousDatabaseConnection();

      #endregion

      #region Database Insert

      DB.Models.Event Create(IEventInfo eventInfo);
      DB.Models.Event Create(string path, IEventInfo eventInfo);
      DB.Models.Event Create(IO.Path.IPath pPath, IEventInfo pEventInfo, bool pUpdateIfExists);
      List<DB.Models.Event> Create(List<IEventInfo> eventInfoList, bool pUpdateIfExists);
      List<DB.Models.Event> Create(List<string> paths, IEventInfo eventInfo, bool pUpdateIfExists);
      /// <summary>
      /// This overload takes path and info pairs, plus a dictionary of events keyed by string that
      /// is passed in as ignoreEvents.
      /// </summary>
      List<DB.Models.Event> Create(IEnumerable<KeyValuePair<string, IEventInfo>> eventInfoToCreate, Dictionary<string, DB.Models.Event> ignoreEvents);

      #endregion Database Insert

      #region Database Update

      bool Update(DB.Models.Event evnt);
      bool UpdateStatus(string relativePath, SyncStatus status);
      bool UpdateStatusForAll(SyncStatus status);

      #endregion Database Update

      #region Database Delete

      bool Delete(DB.Models.Event evnt);
      List<DB.Models.Event> Delete(SyncStatus pEventType);
      List<DB.Models.Event> Delete(string relativePath);
      List<DB.Models.Event> Delete(SyncPathType syncPath);
      List<DB.Models.Event> Delete(RecursiveMode recursiveMode);
      DB.Models.Event Delete(string relativePath, SyncPathType syncPath);
      /// <summary>
      /// DeleteRecursive selects by path key rather than by relative path, and its second overload
      /// also narrows the match to one sync path type.
      /// </summary>
      List<DB.Models.Event> DeleteRecursive(string pathKey);
      List<DB.Models.Event> DeleteRecursive(string pathKey, SyncPathType syncPath);
      List<DB.Models.Event> Delete(string pRelativePath, SyncStatus pSyncStatus);

      #region Batch ProcessMode

      /// <summary>
      /// Batch calls take a whole list and return a single bool for it, not one result per item.
      /// </summary>
      bool AddRange(List<DB.Models.Event> events);

      bool UpdateRange(List<DB.Models.Event> events);

      /// <summary>
      /// remove and the items from the list to the storage 
      /// </summary>
      bool RemoveRange(List<DB.Models.Event> events);

      bool Clear();
      #endregion  Batch ProcessMode

      #endregion Database Delete

      #region Database Read

      int Count();
      /// <summary>
      /// get the number of events with the defined predicate
      /// </summary>
      int Count(Expression<Func<DB.Models.Event, bool>> predicate);
      void Reset();

      List<DB.Models.Event> GetAll();
      DB.Models.Event GetByPath(string relativePath);
      List<DB.Models.Event> GetAllByPath(string relativePath);
      List<DB.Models.Event> GetAllByPaths(List<string> relativePath);
      List<DB.Models.Event> GetAllByPathKey(string pathKey);
      List<DB.Models.Event> GetAllByPathKeys(List<string> pathKeys);
      List<DB.Models.Event> GetNotSyncingEvents(List<string> relativePaths);

      List<DB.Models.Event> GetEventByStatusAndDirection(IEventInfo info);
      List<DB.Models.Event> GetEventByStatusAndDirectionWithPrio(IEventInfo info);
      List<DB.Models.Event> GetEventAndAllChildren(string relativePath);

      #endregion Database Read


      /// <summary>
      /// Both calls act on a single event or relative path and report the result as a bool.
      /// </summary>
      bool NormalizeExistingPathEvents(DB.Models.Event pEvent);
      bool RevertLocalChanges(string pRelativePath);
   }
}
