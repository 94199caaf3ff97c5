/*
 * Event data carrying a success flag and an IndexType; the setters are private, so both values are
 * fixed by the constructor.
 */
using SyncLib.DB.Indexing;
using System;

namespace SyncLib.Index
{
    public class IndexerCompletedEventArgs : EventArgs
    {
        public bool Success { get; private set; }
        public IndexType IndexType { get; private set; }

        public IndexerCompletedEventArgs(bool success, IndexType indexType)
        {
            Success = success;
            IndexType = indexType;
        }

        /// <summary>
        /// SuccessArgs and FailedArgs are shorthand factories that differ only in the flag they
        /// pass, true or false.
        /// </summary>
        public static IndexerCompletedEventArgs SuccessArgs(IndexType indexType)
        {
            return new IndexerCompletedEventArgs(true, indexType);
        }

        public static IndexerCompletedEventArgs FailedArgs(IndexType indexType)
        {
            return new IndexerCompletedEventArgs(false, indexType);
        }
    }
}
