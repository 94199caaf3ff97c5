/*
 * Parses the server's answer to a sync request. The XML constructor reads only successful
 * responses: first SyncAllowed and SyncRequired, then, if sync is allowed, the sync token and, for
 * a required delta sync, the event and path lists. After that it reads the SyncInfo connection
 * details, an optional full sync reason and an optional SNI flag. Fields not read keep their
 * defaults, such as port 443 and Access None, and the status constructor leaves all of them at
 * those defaults.
 */
using BelnoZo.Business;
using BelnoZo.Business.API;
using System;
using System.Collections.Generic;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API
{
    public class SyncRequestApiResponse : BaseApiResponse
    {
        /// <summary>
        /// One server event for delta sync; a missing or unparsable part leaves an empty path, File
        /// or Update.
        /// </summary>
        public struct RequestEvent
        {
            public string Path { get; set; }
            public IO.NodeType NodeType { get; set; }
            public SyncLib.DB.EventType EventType { get; set;}

        }
        //
        // The directives to inject as tags within the Status Xml response.
        //
        protected const string _strSyncTokenTag = "SyncToken";

        protected const string _strSyncRequiredTag = "SyncRequired";
        /// <summary>
        /// False unless parsed from a successful response.
        /// </summary>
        protected bool _blnSyncRequiredElement;

        protected const string _strSyncTypeTag = "SyncType";
        /// <summary>
        /// Parsed only when SyncAllowed and SyncRequired are both true; otherwise it holds the
        /// enum's zero value.
        /// </summary>
        protected Sync.SyncType _enmSyncTypeElement;

        public string SynchronizerRemoteHostname
        {
            get { return _strSynchronizerRemoteHostnameElement; }
        }

        public bool SyncRequired
        {
            get { return _blnSyncRequiredElement; }
        }

        public Sync.SyncType SyncType
        {
            get { return _enmSyncTypeElement; }
        }


        protected const string _strSyncAllowedTag = "SyncAllowed";
        protected bool _blnSyncAllowedElement;

        public bool SyncAllowed
        {
            get { return _blnSyncAllowedElement; }
        }

        public string SyncToken
        {
            get { return _strSyncTokenElement; }
        }

        /// <summary>
        /// Filled only when sync is allowed.
        /// </summary>
        protected string _strSyncTokenElement = string.Empty;

        protected const string _strPathsTag = "Paths";
        private void AddPath(string path)
        {
            paths.Add(path);
        }
        public List<string> PathList
        {
            get { return paths; }
        }
        /// <summary>
        /// Filled only for a delta sync; PathList returns this list itself, so callers share it.
        /// </summary>
        protected List<string> paths = new List<string>();

        protected const string _strSyncInfoTag = "SyncInfo";

        protected const string _strSTunnelHostnameTag = "STunnelHostname";
        protected string _strSTunnelHostnameElement = string.Empty;
        public string STunnelHostname
        {
            get { return _strSTunnelHostnameElement; }
        }
        protected const string _strSTunnelPortTag = "STunnelPort";
        /// <summary>
        /// Keeps 443 when the response failed or sync is not allowed.
        /// </summary>
        protected int _intSTunnelPortElement = 443;

        protected const string _strRemotePathTag = "RemotePath";
        protected string _strRemotePathElement = string.Empty;
        public string RemotePath
        {
            get { return _strRemotePathElement; }
        }

        public int STunnelPort
        {
            get { return _intSTunnelPortElement; }
        }

        protected const string _strAccessTag = "Access";
        /// <summary>
        /// Stays None unless the SyncInfo section is read.
        /// </summary>
        protected WorkspaceAccessType _enmAccessElement = WorkspaceAccessType.None;
        public WorkspaceAccessType Access
        {
            get { return _enmAccessElement; }
        }

        protected const string _strEnableSTunnelSNITag = "EnableSTunnelSNI";

        protected const string _strSynchronizerRemoteHostnameTag = "SynchronizerRemoteHostname";
        protected string _strSynchronizerRemoteHostnameElement = string.Empty;

        protected const string _strRootAliasTag = "RootAlias";
        protected string _strRootAliasElement = string.Empty;

        protected const string _strFullSyncReasonTag = "FullSyncReason";
        protected string _strFullSyncReasonElement = string.Empty;

        protected const string _strEventTag = "Event";

        protected const string _strEventsTag = "Events";

        protected const string _strPathTag = "Path";

        protected const string _strNodeTypeTag = "NodeType";
        protected const string _strEventTypeTag = "EventType";


        // Represents the recent sync/action events on the server by replica. This is only provided when the SyncType determined by the server is Delta Sync.
        private void AddEvent(RequestEvent evt)
        {
            events.Add(evt);
        }

        public SyncRequestApiResponse(int pStatus, String pMessage)
            : base(pStatus, pMessage) { }

        public List<RequestEvent> EventList
        {
            get { return events; }
        }

        public bool EnableSTunnelSNI
        {
            get { return _blnEnableSTunnelSNIElement; }
        }
        protected bool _blnEnableSTunnelSNIElement = false;

        public string RootAlias
        {
            get { return _strRootAliasElement; }
        }

        public string FullSyncReason
        {
            get { return _strFullSyncReasonElement; }
        }

        /// <summary>
        /// Filled only for a delta sync; EventList returns this list itself.
        /// </summary>
        protected List<RequestEvent> events = new List<RequestEvent>();

        public SyncRequestApiResponse(string pXml) : base(pXml)
        {
            if (Success)
            {
                XmlDocument tXml = new XmlDocument();
                tXml.LoadXml(pXml);

                XmlNode tRoot = tXml.SelectSingleNode(_strRootTag);

                // Both flags must be present in any successful response: a missing element throws
                // a NullReferenceException and text other than true or false throws a
                // FormatException.
                _blnSyncAllowedElement = Boolean.Parse(tRoot.SelectSingleNode(_strSyncAllowedTag).InnerText);
                _blnSyncRequiredElement = Boolean.Parse(tRoot.SelectSingleNode(_strSyncRequiredTag).InnerText);

                if (SyncAllowed)
                {
                    // A missing SyncToken element throws here once sync is allowed.
                    _strSyncTokenElement = EscapeXml.unEscapeIllegalXml(tRoot.SelectSingleNode(_strSyncTokenTag).InnerText);
                    
                    if (SyncRequired)
                    {
                        // Enum.Parse matches the type name case-sensitively, and an unknown name
                        // throws, unlike the TryParse used for events.
                        _enmSyncTypeElement = (Sync.SyncType)Enum.Parse(typeof(Sync.SyncType), tRoot.SelectSingleNode(_strSyncTypeTag).InnerText);

                        if (SyncType == Sync.SyncType.Delta)
                        {
                            // Paths are relative to the root, so only Event elements under the
                            // root's Events element are read.
                            foreach (XmlNode n in tRoot.SelectNodes("Events/Event"))
                            {
                                string path = "";
                                // Defaults used when the event lacks the matching child or its
                                // text does not parse.
                                IO.NodeType nodeType = IO.NodeType.File;
                                SyncLib.DB.EventType evType = SyncLib.DB.EventType.Update;
                                // pathNode is reused for all three children in turn.
                                var pathNode = n.SelectSingleNode(_strPathTag);
                                if (pathNode != null)
                                {
                                    path = EscapeXml.unEscapeIllegalXml(pathNode.InnerText);

                                }
                                pathNode = n.SelectSingleNode(_strNodeTypeTag);
                                // TryParse also accepts numeric text, so a value such as "1" maps
                                // to whatever member has that number.
                                if (pathNode != null && Enum.TryParse<IO.NodeType>(EscapeXml.unEscapeIllegalXml(pathNode.InnerText), out var typeout))
                                {
                                    nodeType = typeout;
                                }
                                pathNode = n.SelectSingleNode(_strEventTypeTag);
                                if (pathNode != null && Enum.TryParse<SyncLib.DB.EventType>(EscapeXml.unEscapeIllegalXml(pathNode.InnerText), out var evTypeout))
                                {
                                    evType = evTypeout;
                                }

                                var eve = new RequestEvent()
                                {
                                    Path = path,
                                    EventType = evType,
                                    NodeType = nodeType
                                };
                                this.AddEvent(eve);
                            }

                            // Path texts are added as they appear, without the unescaping applied
                            // to event paths.
                            foreach (XmlNode p in tRoot.SelectNodes("Paths/Path"))
                            {
                                AddPath(p.InnerText);

                            }
                        }
                    }
                    
                    // SyncInfo is read whenever sync is allowed, even when no sync is required,
                    // and each of its six required children must exist or the constructor throws.
                    XmlNode tSyncInfo = tRoot.SelectSingleNode(_strSyncInfoTag);
                    _strSTunnelHostnameElement = EscapeXml.unEscapeIllegalXml(tSyncInfo.SelectSingleNode(_strSTunnelHostnameTag).InnerText);
                    // Int32.Parse throws on non-numeric text, so a malformed port fails the whole
                    // response.
                    _intSTunnelPortElement = Int32.Parse(tSyncInfo.SelectSingleNode(_strSTunnelPortTag).InnerText);
                    _strRemotePathElement = EscapeXml.unEscapeIllegalXml(tSyncInfo.SelectSingleNode(_strRemotePathTag).InnerText);
                    _strSynchronizerRemoteHostnameElement = EscapeXml.unEscapeIllegalXml(tSyncInfo.SelectSingleNode(_strSynchronizerRemoteHostnameTag).InnerText);
                    _strRootAliasElement = EscapeXml.unEscapeIllegalXml(tSyncInfo.SelectSingleNode(_strRootAliasTag).InnerText);
                    _enmAccessElement = (WorkspaceAccessType)Enum.Parse(typeof(WorkspaceAccessType), EscapeXml.unEscapeIllegalXml(tSyncInfo.SelectSingleNode(_strAccessTag).InnerText));

                    // FullSyncReason is optional and sits directly under the root, not under
                    // SyncInfo.
                    if (tRoot.SelectSingleNode(_strFullSyncReasonTag) != null)
                    {
                        _strFullSyncReasonElement = EscapeXml.unEscapeIllegalXml(tRoot.SelectSingleNode(_strFullSyncReasonTag).InnerText);
                    }

                    // A missing flag gives false through the null check, and a malformed value
                    // throws inside the try and also leaves false.
                    try
                    {
                        var enabled = tSyncInfo.SelectSingleNode(_strEnableSTunnelSNITag);
                        _blnEnableSTunnelSNIElement = enabled != null && Boolean.Parse(enabled.InnerText);
                    }
                    catch { }
                }

            }



        }
    }
}
