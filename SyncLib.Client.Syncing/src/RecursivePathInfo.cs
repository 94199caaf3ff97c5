/*
 * Pairs an event type with a recursive mode in one value.
 */
using IO.Path;
using SyncLib.DB;
using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public struct RecursivePathInfo
    {
        public EventType EventType;
        public RecursiveMode Mode;
    }
}
