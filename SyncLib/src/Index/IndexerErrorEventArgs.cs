/*
 * Event data for indexing errors, always holding its failed items as a list, even when only one
 * item failed.
 */
using SyncLib.Shared.Index;
using System;
using System.Collections.Generic;

namespace SyncLib.Index
{
    public class IndexerErrorEventArgs : EventArgs
    {
        public List<IndexData> ErrorData { get; private set; }

        public IndexerErrorEventArgs(IndexData errorData)
        {
            ErrorData = new List<IndexData>() { errorData };
        }
        /// <summary>
        /// Copies the list, so later changes to the caller's list do not alter ErrorData; a null
        /// list throws ArgumentNullException.
        /// </summary>
        public IndexerErrorEventArgs(List<IndexData> errorData)
        {
            ErrorData = new List<IndexData>(errorData);
        }
    }
}
