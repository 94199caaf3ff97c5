using System;
using DB.Models;
using SyncLib.DB.Indexing;
using IO;

namespace SyncLib.DB.Models
{
    /// <summary>
    /// The Index which is used by the Indexing Data Nodes
    /// </summary>
    [Serializable]
    public class Index : Entity
    {
        /// <summary>
        /// The Relative Path
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// The Path of the Parentirectory
        /// </summary>
        public string ParentPath { get; set; }

        /// <summary>
        /// The Type of the Index
        /// </summary>
        public IndexType IndexType { get; set; }

        /// <summary>
        /// The Reason of the Index
        /// </summary>
        public IndexReason IndexReason { get; set; }

        /// <summary>
        /// The Type of the Solution
        /// </summary>
        public IndexSolution IndexSolution { get; set; }

        /// <summary>
        /// The NodeType
        /// </summary>
        public NodeType NodeType { get; set; }

        /// <summary>
        /// The EventType
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Gets the EventType
        /// </summary>
        /// <returns>Event</returns>
        public DB.EventType? GetEventType()
        {
            // An empty or null EventType reads as no event rather than throwing; text that is not
            // an enum name still throws.
            if (string.IsNullOrEmpty(EventType))
                return null;
            return (DB.EventType)System.Enum.Parse(typeof(DB.EventType), EventType);
        }
    }
}
