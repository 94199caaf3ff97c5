/*
 * Declares the settable name, label, server host and log that are used when creating a workspace.
 */
using Logging;

namespace Workspace.Factory
{
    public interface IWorkspaceCreateDescriptor
    {
        ILog ApplicationLog { get; set; }
        string Label { get; set; }
        string Name { get; set; }
        string ServerHostName { get; set; }
    }
}
