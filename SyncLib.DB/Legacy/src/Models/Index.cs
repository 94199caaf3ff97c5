/*
 * Index record for a path, holding index type, reason and solution as enums, with the event type
 * kept as text.
 */
using DB.Models;
using SyncLib.DB.Indexing;
using System;
namespace SyncLib.DB.Models
{
    [Serializable]
    public class Index : Entity
    {
        public string RelativePath { get; set; }
        public string ParentPath { get; set; }
        public IndexType IndexType { get; set; }
        public IndexReason IndexReason { get; set; }
        public IndexSolution IndexSolution { get; set; }
        public IO.NodeType NodeType { get; set; }
        public string EventType { get; set; }

        /// <summary>
        /// Null or empty EventType yields null; other text goes through Enum.Parse and throws if
        /// unknown.
        /// </summary>
        public Nullable<EventType> GetEventType()
        {
            if (string.IsNullOrEmpty(EventType)) return null;

            return (EventType)Enum.Parse(typeof(EventType), EventType);
        }

        public Index()
        {
        }

    }
}
