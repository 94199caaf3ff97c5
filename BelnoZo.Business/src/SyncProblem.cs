/*
 * Holds one sync failure: the workspace, the sync Event whose Path is the affected file, an error
 * kind and an optional Unison path. Each instance gets its own Guid when it is constructed. The
 * error count, error kind and Unison path stay writable, so callers can update the record after
 * creating it. ToString joins the file path and the error kind for log output.
 */
using System;
using SyncLib.DB.Models;
using Logging;

using Problems.Sync;
using SyncLib.Client.Replica.Interfaces;
using Client.Workspace.Interfaces.Objects;
using SyncLib.Client.DB.Interfaces;

namespace BelnoZo.Business
{
    public class SyncProblem
    {
        private int _intSyncErrorCount = 0;
        private Event _objSyncPath = null;
        private SyncError _enmErrorType = SyncError.Other;
        private Guid _gidID = Guid.NewGuid();
        private string _strUnisonSyncPath = null;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncProblem));

        /// <summary>
        /// Stores string.Empty rather than null as the Unison path when none is given.
        /// </summary>
        public SyncProblem(Workspace pWorkspace, Event pSyncPath, SyncError pErrorType)
            : this(pWorkspace, pSyncPath, pErrorType, string.Empty)
        {
        }

        public SyncProblem(Workspace pWorkspace, Event pSyncPath, SyncError pErrorType, string pUnisonFilePath)
        {
            _objSyncPath = pSyncPath;
            _enmErrorType = pErrorType;
            _strUnisonSyncPath = pUnisonFilePath;
            Workspace = pWorkspace;
        } 
        public Workspace Workspace { get; private set; }

        public Guid ID
        {
            get
            {
                return _gidID;
            }
        }
        /// <summary>
        /// Reads through to the event, so FilePath and ToString both need a non-null event to have
        /// been passed in.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _objSyncPath.Path;
            }
        }

        public Event SyncPath
        {
            get
            {
                return _objSyncPath;
            }
        }

        /// <summary>
        /// Starts at 0, and nothing in this class increments it; callers keep it up to date through
        /// the setter.
        /// </summary>
        public int SyncErrorCount
        {
            get
            {
                return _intSyncErrorCount;
            }
            set
            {
                _intSyncErrorCount = value;
            }
        }

        public SyncError SyncError
        {
            get
            {
                return _enmErrorType;
            }
            set
            {
                _enmErrorType = value;
            }
        }

        public string UnisonSyncPath
        {
            get
            {
                return _strUnisonSyncPath;
            }
            set
            {
                _strUnisonSyncPath = value;
            }
        }

        /// <summary>
        /// Example output: "[Filename: a.txt][SyncError: Other]".
        /// </summary>
        public override string ToString()
        {
            return "[Filename: " + FilePath + "][SyncError: " + SyncError.ToString() + "]";
        }
    }
}
