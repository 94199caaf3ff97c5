/*
 * Combines the per-level output methods and IDisposable with a readable logger Name.
 */
using System;

namespace Logging
{
    public interface ILog : ILogLevelOutput, IDisposable
    {
        string Name { get; }

    }
}
