/*
 * Extends INamedLogFactory with two TimeSpan eviction settings, a bool EnamebleTimedEviction, and
 * two methods that take a name and return a bool.
 */
using System;

namespace Logging
{
    public interface ICachedNamedLogFactory : INamedLogFactory
    {
        TimeSpan EvictionTimeSpan { get; set; }
        TimeSpan EvictionCheckTimeSpan { get; set; }
        bool EnamebleTimedEviction { get; set; }
        bool RemoveNamedTextLog(string name);
        bool RemoveDedicatedNamedTextLog(string name);
    }
}
