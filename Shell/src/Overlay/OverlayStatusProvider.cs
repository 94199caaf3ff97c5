/*
 * Hands out one OverlayStatus per workspace, keyed by workspace name and created on first request.
 * Every instance shares the single OverlayUpdateSender and its flush timer, which this provider
 * creates, along with one DBWriter. Removing or clearing entries drops the cached statuses, and
 * the next request builds a fresh OverlayStatus.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using BelnoZo.Business;
using Utilities;

namespace Shell.Overlay
{
    internal class OverlayStatusProvider
    {
        protected static readonly Logging.ILog Log = Logging.LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly OverlayUpdateSender UpdateSender;
        private readonly ConcurrentDictionary<string, OverlayStatus> _dicOverlayStatuses = new ConcurrentDictionary<string, OverlayStatus>();
        private readonly DBWriter DBWriter;

        public OverlayStatusProvider(DBWriter pDBWriter)
        {
            DBWriter = pDBWriter;
            this.UpdateSender = new OverlayUpdateSender();
        }

        public IEnumerable<OverlayStatus> GetAll()
        {
            return this._dicOverlayStatuses.Values;
        }

        /// <summary>
        /// Null is returned only when the name was present but vanished before TryGetValue. When
        /// TryAdd fails, the error is logged and the newly built instance is still returned, though
        /// it is not the one stored.
        /// </summary>
        public OverlayStatus GetByWorkspace(Workspace pWorkspace)
        {
            if (this._dicOverlayStatuses.ContainsKey(pWorkspace.Name))
            {
                OverlayStatus value;
                if (this._dicOverlayStatuses.TryGetValue(pWorkspace.Name, out value))
                {
                    return value;
                }
                Log.Error("Failed getting the cached status handler for " + pWorkspace.Name);
            }
            else
            {
                OverlayStatus myValue = new OverlayStatus(pWorkspace, this.UpdateSender, DBWriter);
                if (!this._dicOverlayStatuses.TryAdd(pWorkspace.Name, myValue))
                {
                    Log.Error("Failed added the cached status handler for " + pWorkspace.Name);
                }
                return myValue;
            }
            return null;
        }

        /// <summary>
        /// A null workspace is ignored, and removing a name that was never added has no effect.
        /// </summary>
        public void RemoveByWorkspace(Workspace pWorkspace)
        {
            if (pWorkspace == null)
            {
                return;
            }
            this._dicOverlayStatuses.TryRemove(pWorkspace.Name, out OverlayStatus dummy);
        }

        internal void Clear()
        {
            this._dicOverlayStatuses.Clear();
        }
    }
}
