/*
 * Builds a Sync request that is either a full sync of a fileserver or a sync of chosen paths, each
 * with its own direction. Both constructors set FileserverName and a SyncType parameter, but only
 * the path constructor fills the path list. toXml repeats the base layout. When the list is not
 * empty, it also adds a SyncPaths element holding one SyncPath per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dornevio.DashboardApi
{
    /// <summary>
    /// if pSyncPaths is not set, a full sync will be the result.
    /// </summary>
    public class SyncDashboardApiRequest : BaseDashboardApiRequest
    {
        protected const string _cstrSyncPathsTag = "SyncPaths";
        protected const string _cstrSyncPathTag = "SyncPath";
        protected const string _cstrPathTag = "Path";
        protected const string _cstrSyncDirectionTag = "SyncDirection";

        /// <summary>
        /// The list passed in is stored by reference, so changing it after construction changes
        /// what toXml writes.
        /// </summary>
        protected List<SyncPath> _lstSyncPaths = new List<SyncPath>();


        public SyncDashboardApiRequest(string pFileserverName)
            : base("Sync")
        {
            setParamater("FileserverName", pFileserverName);
            setParamater("SyncType", SyncType.FullSync.ToString());
        }

        public SyncDashboardApiRequest(string pFileserverName, List<SyncPath> pSyncPaths)
            : base("Sync")
        {
            // An empty list is rejected because toXml would then omit SyncPaths while SyncType
            // still said PathSync.
            if (pSyncPaths == null || pSyncPaths.Count == 0)
            {
                throw new ArgumentException("Invalid List of SyncPaths provided. List was null or empty");
            }
            setParamater("FileserverName", pFileserverName);
            setParamater("SyncType", SyncType.PathSync.ToString());

            _lstSyncPaths = pSyncPaths;
        }

        /// <summary>
        /// returns a valid xml string representing this sync request.
        /// </summary>
        /// <returns></returns>
        public override string toXml()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<{0}>", _cstrRootTag);

            builder.AppendFormat("<{0}>{1}</{0}>", _cstrTaskTag, _strTask);
            builder.AppendFormat("<{0}>{1}</{0}>", _cstrRequestIdTag, RequestId.ToString());

            // All parameters are written before SyncPaths, in the dictionary's enumeration order.
            foreach (string key in _dicParams.Keys)
            {
                string pValue = System.Web.HttpUtility.HtmlEncode(_dicParams[key]);
                builder.AppendFormat("<{0}>{1}</{0}>", key, pValue);
            }

            // Null can only come from a subclass setting the protected list, since neither
            // constructor stores null.
            if (_lstSyncPaths != null && _lstSyncPaths.Count > 0)
            {
                // write sync paths which is what distinguish a pathsync from a full sync..
                builder.AppendFormat("<{0}>", _cstrSyncPathsTag);
                foreach (SyncPath objSyncPath in _lstSyncPaths)
                {
                    builder.AppendFormat("<{0}>", _cstrSyncPathTag);
                    // For example, path "C:\a&b" with ClientToServer gives
                    // <SyncPath><Path>C:\a&amp;b</Path><SyncDirection>ClientToServer</SyncDirection></SyncPath>.
                    string pValue = System.Web.HttpUtility.HtmlEncode(objSyncPath.Path);
                    builder.AppendFormat("<{0}>{1}</{0}>", _cstrPathTag, pValue);
                    builder.AppendFormat("<{0}>{1}</{0}>", _cstrSyncDirectionTag, objSyncPath.SyncDirection.ToString());
                    builder.AppendFormat("</{0}>", _cstrSyncPathTag);
                }
                builder.AppendFormat("</{0}>", _cstrSyncPathsTag);
            }
            builder.AppendFormat("</{0}>", _cstrRootTag);

            return builder.ToString();
        }
    }
}
