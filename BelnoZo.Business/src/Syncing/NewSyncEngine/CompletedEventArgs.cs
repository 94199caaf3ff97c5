/*
 * Carries the outcome of a finished sync to event handlers: the result, the workspace, the events
 * that succeeded and an optional reason. All of these are set once in the constructor and are
 * read-only from outside.
 */
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using BelnoZo.Business.Syncing.NewSyncEngine.SyncReportHelpers;

namespace BelnoZo.Business.Syncing
{
    namespace NewSyncEngine
    {
        public class CompletedEventArgs : EventArgs
        {
            public Sync.SyncResult Result { get; private set; }
            public Workspace Workspace { get; private set; }
            public string Reason { get; private set; }
            /// <summary>
            /// The list passed to the constructor is stored as the same reference, not copied.
            /// </summary>
            public List<Event> SuccessfullEvents { get; private set; }

            /// <summary>
            /// When no reason is given, Reason is an empty string.
            /// </summary>
            public CompletedEventArgs(Sync.SyncResult pResult, Workspace pWorkspace, List<Event> successfullEvents, string reason = "")
            {
                Result = pResult;
                Workspace = pWorkspace;
                SuccessfullEvents = successfullEvents;
                Reason = reason;
            }
        }
    }
}
