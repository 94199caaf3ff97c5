/*
 * Parses incoming dashboard API request XML into typed request objects. Every request has a
 * Request root with RequestId and Task, which the base constructor reads. Each subclass
 * constructor first runs the base constructor and then loads the same XML string again to read its
 * own children. No constructor throws on bad input: each logs the exception and leaves any field
 * not yet read at its default, so callers must check values such as RequestId being Guid.Empty
 * themselves. String values are stored as raw InnerText and are HTML-decoded only when read
 * through a property.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;

using Logging;
using SyncLib.DB;
using BelnoZo.Business;
using Sync;
using Ignores;

namespace BelnoZo.Business.DashboardApi
{
    /// <summary>
    /// Holds the RequestId and Task common to every request; a failed parse leaves RequestId as
    /// Guid.Empty and Task empty.
    /// </summary>
    public class BaseDashboardApiRequest : IDashboardApiRequest
    {
        internal const string _cstrRootTag = "Request";
        internal const string _cstrTaskTag = "Task";
        internal const string _cstrRequestIdTag = "RequestId";


        private string _strXml = string.Empty;
        private string _strTaskElement = string.Empty;
        private Guid _gidRequestIdElement = Guid.Empty;
        public Guid RequestId { get { return _gidRequestIdElement; } }
        /// <summary>
        /// InnerText has already resolved the XML entities, so HtmlDecode decodes a second time.
        /// For example, text written as &amp;amp;lt; in the XML comes out of InnerText as &amp;lt;
        /// and reaches callers as &lt;.
        /// </summary>
        public string Task { get { return HttpUtility.HtmlDecode(_strTaskElement); } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(BaseDashboardApiRequest));

        public BaseDashboardApiRequest(string pXml)
        {
            _strXml = pXml;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops the document from fetching external DTDs or entities
                // while it loads the request text.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                // Selects the root element by name. A root with any other name gives null, the
                // next line then throws, and the catch turns that into a log entry.
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                // The Guid constructor throws a FormatException for text that is not a valid GUID,
                // which also lands in the catch before Task is read.
                _gidRequestIdElement = new Guid(node.SelectSingleNode(_cstrRequestIdTag).InnerText);
                _strTaskElement = node.SelectSingleNode(_cstrTaskTag).InnerText;
            }
            catch (Exception e)
            {
                // Only the message and the stack trace are logged; the object is still constructed
                // and returned to the caller with its default values.
                log.Error("Invalid Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
    }


    /// <summary>
    /// Request to add an ignore pattern for one fileserver. When parsing fails the defaults are
    /// Type QuickIgnore, PatternType Name, Active true, and an empty name and pattern.
    /// </summary>
    public class AddUserIgnoreDashboardApiRequest : BaseDashboardApiRequest
    {
        internal const string _cstrFileserverNameTag = "FileserverName";
        internal const string _cstrTypeTag = "Type";
        internal const string _cstrPatternTypeTag = "PatternType";
        internal const string _cstrPatternTag = "Pattern";
        internal const string _cstrActiveTag = "Active";

        private string _strXml = string.Empty;
        private UserIgnoreType _enmTypeElement = UserIgnoreType.QuickIgnore;
        private UnisonIgnoreType _enmPatternTypeElement = UnisonIgnoreType.Name;
        private string _strPatternElement = string.Empty;
        private string _strFileserverNameElement = string.Empty;
        private bool _blnActive = true;



        public string FileserverName { get { return HttpUtility.HtmlDecode(_strFileserverNameElement); } }
        public string Pattern { get { return HttpUtility.HtmlDecode(_strPatternElement); } }
        public bool Active { get { return _blnActive; } }
        public UserIgnoreType Type { get { return _enmTypeElement; } }
        public UnisonIgnoreType PatternType { get { return _enmPatternTypeElement; } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(AddUserIgnoreDashboardApiRequest));

        public AddUserIgnoreDashboardApiRequest(string pXml)
            : base(pXml)
        {
            try
            {
                // The base class keeps neither its document nor its node, so the same string is
                // loaded again here.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                // A missing FileserverName or Pattern element throws here, before Active, Type and
                // PatternType are read, so those keep their defaults.
                _strFileserverNameElement = node.SelectSingleNode(_cstrFileserverNameTag).InnerText;
                _strPatternElement = node.SelectSingleNode(_cstrPatternTag).InnerText;
                // Fields are assigned in this order, so a failure on Active leaves the name and
                // pattern already set while Type and PatternType keep their defaults.
                _blnActive = bool.Parse(node.SelectSingleNode(_cstrActiveTag).InnerText);

                string sType = node.SelectSingleNode(_cstrTypeTag).InnerText;
                // Enum.Parse is case-sensitive here. It also accepts numeric text, including
                // numbers that match no named member, while an unknown name throws an
                // ArgumentException that the catch below handles.
                _enmTypeElement = (UserIgnoreType)Enum.Parse(typeof(UserIgnoreType), sType);

                string sPatternType = node.SelectSingleNode(_cstrPatternTypeTag).InnerText;
                _enmPatternTypeElement = (UnisonIgnoreType)Enum.Parse(typeof(UnisonIgnoreType), sPatternType);
            }
            catch (Exception e)
            {
                log.Error("Invalid AddUserIgnore Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Request to remove an ignore pattern; it reads the same fields as the add request except
    /// Active.
    /// </summary>
    public class RemoveUserIgnoreDashboardApiRequest : BaseDashboardApiRequest
    {
        internal const string _cstrFileserverNameTag = "FileserverName";
        internal const string _cstrTypeTag = "Type";
        internal const string _cstrPatternTypeTag = "PatternType";
        internal const string _cstrPatternTag = "Pattern";

        private string _strXml = string.Empty;
        private UserIgnoreType _enmTypeElement = UserIgnoreType.QuickIgnore;
        private UnisonIgnoreType _enmPatternTypeElement = UnisonIgnoreType.Name;
        private string _strPatternElement = string.Empty;
        private string _strFileserverNameElement = string.Empty;

        public string FileserverName { get { return HttpUtility.HtmlDecode(_strFileserverNameElement); } }
        public string Pattern { get { return HttpUtility.HtmlDecode(_strPatternElement); } }
        public UserIgnoreType Type { get { return _enmTypeElement; } }
        public UnisonIgnoreType PatternType { get { return _enmPatternTypeElement; } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(RemoveUserIgnoreDashboardApiRequest));

        public RemoveUserIgnoreDashboardApiRequest(string pXml)
            : base(pXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                _strFileserverNameElement = node.SelectSingleNode(_cstrFileserverNameTag).InnerText;
                _strPatternElement = node.SelectSingleNode(_cstrPatternTag).InnerText;

                string sType = node.SelectSingleNode(_cstrTypeTag).InnerText;
                _enmTypeElement = (UserIgnoreType)Enum.Parse(typeof(UserIgnoreType), sType);

                string sPatternType = node.SelectSingleNode(_cstrPatternTypeTag).InnerText;
                _enmPatternTypeElement = (UnisonIgnoreType)Enum.Parse(typeof(UnisonIgnoreType), sPatternType);
            }
            catch (Exception e)
            {
                log.Error("Invalid RemoveUserIgnore Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Remove-ignore request that also carries a SyncDirection.
    /// </summary>
    public class RemoveUserIgnoreAndSyncDashboardApiRequest : BaseDashboardApiRequest
    {
        internal const string _cstrFileserverNameTag = "FileserverName";
        internal const string _cstrTypeTag = "Type";
        internal const string _cstrPatternTypeTag = "PatternType";
        internal const string _cstrPatternTag = "Pattern";
        internal const string _cstrSyncDirectionTag = "SyncDirection";

        private string _strXml = string.Empty;
        private UserIgnoreType _enmTypeElement = UserIgnoreType.QuickIgnore;
        private UnisonIgnoreType _enmPatternTypeElement = UnisonIgnoreType.Name;
        private string _strPatternElement = string.Empty;
        private string _strFileserverNameElement = string.Empty;
        /// <summary>
        /// Has no initializer, so it holds the enum's zero value if parsing fails at or before the
        /// SyncDirection step, which is read last.
        /// </summary>
        private SyncDirection _enmSyncDirectionElement;

        public string FileserverName { get { return HttpUtility.HtmlDecode(_strFileserverNameElement); } }
        public string Pattern { get { return HttpUtility.HtmlDecode(_strPatternElement); } }
        public UserIgnoreType Type { get { return _enmTypeElement; } }
        public UnisonIgnoreType PatternType { get { return _enmPatternTypeElement; } }
        public SyncDirection SyncDirection { get { return _enmSyncDirectionElement; } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(RemoveUserIgnoreAndSyncDashboardApiRequest));

        public RemoveUserIgnoreAndSyncDashboardApiRequest(string pXml)
            : base(pXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                _strFileserverNameElement = node.SelectSingleNode(_cstrFileserverNameTag).InnerText;
                _strPatternElement = node.SelectSingleNode(_cstrPatternTag).InnerText;

                string sType = node.SelectSingleNode(_cstrTypeTag).InnerText;
                _enmTypeElement = (UserIgnoreType)Enum.Parse(typeof(UserIgnoreType), sType);

                string sPatternType = node.SelectSingleNode(_cstrPatternTypeTag).InnerText;
                _enmPatternTypeElement = (UnisonIgnoreType)Enum.Parse(typeof(UnisonIgnoreType), sPatternType);

                string sSyncDirection = node.SelectSingleNode(_cstrSyncDirectionTag).InnerText;
                _enmSyncDirectionElement = (SyncDirection)Enum.Parse(typeof(SyncDirection), sSyncDirection);
            }
            catch (Exception e)
            {
                log.Error("Invalid RemoveUserIgnoreAndSync Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Request carrying a path plus expiry, notification, password, message and access settings for
    /// one fileserver. If parsing stops early, the numeric and boolean fields keep 0 and false.
    /// </summary>
    public class GetPrideRiaDashboardApiRequest : BaseDashboardApiRequest
    {
        internal const string _cstrFileserverNameTag = "FileserverName";
        internal const string _cstrPathTag = "Path";
        internal const string _cstrExpiryDaysTag = "ExpiryDays";
        internal const string _cstrExpiryDownloadsTag = "ExpiryDownloads";
        internal const string _cstrNotifyTag = "Notify";
        internal const string _cstrAccessPasswordTag = "AccessPassword";
        internal const string _cstrMessageTag = "Message";
        internal const string _cstrAccessTypeTag = "Access";

        private string _strXml = string.Empty;
        private string _strPathElement = string.Empty;
        private int _intExpiryDays = 0;
        private int _intExpiryDownloads = 0;
        private bool _blnNotify = false;
        private string _strFileserverNameElement = string.Empty;
        private string _strAccessPasswordElement = string.Empty;
        private string _strMessageElement = string.Empty;
        private string _strAccessTypeElement = string.Empty;

        public string FileserverName { get { return HttpUtility.HtmlDecode(_strFileserverNameElement); } }
        public string Path { get { return HttpUtility.HtmlDecode(_strPathElement); } }
        public int ExpiryDays { get { return _intExpiryDays; } }
        public int ExpiryDownloads { get { return _intExpiryDownloads; } }
        public bool Notify { get { return _blnNotify; } }
        public string AccessPassword { get { return HttpUtility.HtmlDecode(_strAccessPasswordElement); } }
        public string Message { get { return HttpUtility.HtmlDecode(_strMessageElement); } }
        public string AccessType { get { return HttpUtility.HtmlDecode(_strAccessTypeElement); } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetPrideRiaDashboardApiRequest));

        public GetPrideRiaDashboardApiRequest(string pXml)
            : base(pXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                _strFileserverNameElement = node.SelectSingleNode(_cstrFileserverNameTag).InnerText;
                _strPathElement = node.SelectSingleNode(_cstrPathTag).InnerText;
                // int.Parse throws on empty or non-numeric text and on values outside the int
                // range, and the elements after it are then not read.
                _intExpiryDays = int.Parse(node.SelectSingleNode(_cstrExpiryDaysTag).InnerText);
                _intExpiryDownloads = int.Parse(node.SelectSingleNode(_cstrExpiryDownloadsTag).InnerText);
                _blnNotify = bool.Parse(node.SelectSingleNode(_cstrNotifyTag).InnerText);
                _strAccessPasswordElement = node.SelectSingleNode(_cstrAccessPasswordTag).InnerText;
                _strMessageElement = node.SelectSingleNode(_cstrMessageTag).InnerText;
                _strAccessTypeElement = node.SelectSingleNode(_cstrAccessTypeTag).InnerText;
            }
            catch (Exception e)
            {
                log.Error("Invalid GetPrideRia Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Sync request for one fileserver; for SyncType.PathSync it also collects a list of paths,
    /// each with its own direction.
    /// </summary>
    public class SyncDashboardApiRequest : BaseDashboardApiRequest
    {
        internal const string _cstrFileserverNameTag = "FileserverName";
        internal const string _cstrSyncTypeTag = "SyncType";
        internal const string _cstrSyncPathsTag = "SyncPaths";
        internal const string _cstrSyncPathTag = "SyncPath";
        internal const string _cstrPathTag = "Path";
        internal const string _cstrSyncDirectionTag = "SyncDirection";

        private string _strXml = string.Empty;
        private string _strFileserverNameElement = string.Empty;
        private SyncType _enmSyncType;
        /// <summary>
        /// Each entry has two keys: Path, which is HTML-decoded, and SyncDirection, which is the
        /// raw text and is not parsed into the enum.
        /// </summary>
        protected List<Dictionary<string, string>> _lstSyncPaths = new List<Dictionary<string, string>>();

        /// <summary>
        /// Returns the list itself, so any change a caller makes is seen by this request.
        /// </summary>
        public List<Dictionary<string, string>> SyncPaths { get { return _lstSyncPaths; } }
        public string FileserverName { get { return HttpUtility.HtmlDecode(_strFileserverNameElement); } }
        public SyncType SyncType { get { return _enmSyncType; } }
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncDashboardApiRequest));


        public SyncDashboardApiRequest(string pXml)
            : base(pXml)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pXml);
                XmlNode node = xmlDoc.SelectSingleNode(_cstrRootTag);
                _strFileserverNameElement = node.SelectSingleNode(_cstrFileserverNameTag).InnerText;

                string sSyncType = node.SelectSingleNode(_cstrSyncTypeTag).InnerText;
                _enmSyncType = (SyncType)Enum.Parse(typeof(SyncType), sSyncType);
                // Paths are read only for PathSync; for any other sync type the list stays empty
                // even if SyncPaths elements are present.
                if (SyncType == SyncType.PathSync)
                {
                    // The path SyncPaths/SyncPath is relative to the Request element and yields
                    // its matches in document order. If one entry lacks Path or SyncDirection, the
                    // exception ends the loop and only the earlier entries are kept.
                    foreach (XmlNode syncPath in node.SelectNodes(_cstrSyncPathsTag + "/" + _cstrSyncPathTag))
                    {
                        string sPath = syncPath.SelectSingleNode(_cstrPathTag).InnerText;
                        string sSyncDirection = syncPath.SelectSingleNode(_cstrSyncDirectionTag).InnerText;
                        addSyncPath(sPath, sSyncDirection);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Invalid Sync Dashboard Api request received.");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
        }
        /// <summary>
        /// Decodes the path when it is added, unlike the other string fields, which are decoded on
        /// each property read.
        /// </summary>
        private void addSyncPath(string sPath, string pSyncDirection)
        {
            Dictionary<string, string> dictSyncPath = new Dictionary<string, string>();
            dictSyncPath[_cstrPathTag] = HttpUtility.HtmlDecode(sPath);
            dictSyncPath[_cstrSyncDirectionTag] = pSyncDirection;
            _lstSyncPaths.Add(dictSyncPath);
        }
    }

}
