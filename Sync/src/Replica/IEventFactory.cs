using SyncLib.DB.Models.Info;
using IO;
using IO.Path;

namespace Sync.Replica
{
    /// <summary>
    /// Defines a factory class to create Event models.
    /// </summary>
    public interface IEventFactory
    {


        /// <summary>
        /// Creates a Ievent with the set eventtype, path, and nodetype.
        /// </summary>
        /// <param name="path">Path where the event happens.</param>
        /// <param name="eventType">Type of event</param>
        /// <param name="nodeType">Type of node where the event happened</param>
        IEventInfo Create(string path, SyncLib.DB.EventType eventType, NodeType nodeType);

        /// <summary>
        /// Creates a Ievent with the set eventtype, path, and nodetype.
        /// </summary>
        /// <param name="path">Path where the event happens.</param>
        /// <param name="eventType">Type of event</param>
        /// <param name="nodeType">Type of node where the event happened</param>
        IEventInfo Create(IPath path, SyncLib.DB.EventType eventType, NodeType nodeType);

    }
}
