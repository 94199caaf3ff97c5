/*
 * Provides cached lookups and deletions of notifications over the list the cached factory base
 * keeps. Lookups scan that list with case-sensitive string equality. The delete methods first
 * remove matching entries from the cache, then remove the stored rows through NotificationTable.
 * getInstance returns one shared factory, which it creates on the first call.
 */
using System;
using System.Collections.Generic;
using Utilities;
using BelnoZo.Data;
using Logging;
using BelnoZo.Business.ReplicaWatcher;
using BelnoZo.Branding;

namespace BelnoZo.Business
{
    public interface INotificationFactory : ICachedFactory<Notification>
    {
        Notification getByNameAndWorkspaceNameAndStorageNode(String pName, String pWorkspaceName, String pStorageNode);
        List<Notification> getByAccount(Account pAccount);
        void deleteByWorkspace(Workspace pWorkspace);
        void deleteByAccount(Account pAccount);
    }

    public class NotificationFactory : CachedFactory<Notification>, INotificationFactory
    {
        protected readonly ILog Log = LogManager.GetClassLogger(typeof(NotificationFactory));
        /// <summary>
        /// Because this field is public, it can be set from outside; getInstance then returns that
        /// object instead of creating one.
        /// </summary>
        public static INotificationFactory _objFactory = null;
        public static INotificationFactory getInstance()
        {
            if (_objFactory == null)
                _objFactory = new NotificationFactory();
            return _objFactory;
        }

        /// <summary>
        /// A match requires all three fields to be equal. The first match in cache order is
        /// returned, and null is returned when nothing matches.
        /// </summary>
        public Notification getByNameAndWorkspaceNameAndStorageNode(String pName, String pWorkspaceName, String pStorageNode)
        {
            foreach (Notification objNotification in CachedObjects)
            {
                if (objNotification.Name.Equals(pName)
                    && objNotification.WorkspaceName.Equals(pWorkspaceName)
                    && objNotification.StorageNode.Equals(pStorageNode))
                    return objNotification;
            }
            return null;
        }

        /// <summary>
        /// Notifications are matched by the account's ServerUserName. A new list is returned each
        /// time, and it is empty when nothing matches.
        /// </summary>
        public List<Notification> getByAccount(Account pAccount)
        {
            List<Notification> objNotifications = new List<Notification>();
            foreach (Notification objNotification in CachedObjects)
            {
                if (objNotification.AccountName.Equals(pAccount.ServerUserName))
                    objNotifications.Add(objNotification);
            }
            return objNotifications;
        }

        public void deleteByAccount(Account pAccount)
        {
            // The loop runs backward so that RemoveAt never shifts an entry the loop has not
            // checked yet. With three entries, removing index 2 and then index 1 still leaves
            // index 0 valid.
            for (int intI = CachedObjects.Count - 1; intI >= 0; intI--)
            {
                if (CachedObjects[intI].AccountName.Equals(pAccount.ServerUserName))
                    CachedObjects.RemoveAt(intI);
            }
            // The stored rows are deleted by the same ServerUserName after the cache has been
            // pruned.
            NotificationTable.getInstance().deleteByAccountName(pAccount.ServerUserName);
        }

        public void deleteByWorkspace(Workspace pWorkspace)
        {
            for (int intI = CachedObjects.Count - 1; intI >= 0; intI--)
            {
                if (CachedObjects[intI].WorkspaceName.Equals(pWorkspace.Name))
                    CachedObjects.RemoveAt(intI);
            }
            // The stored rows for the workspace are deleted by its Name, so the cache and the
            // table end up matching.
            NotificationTable.getInstance().deleteByWorkspaceName(pWorkspace.Name);
        }
    }
}
