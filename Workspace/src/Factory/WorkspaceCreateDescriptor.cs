/*
 * Carries the name, label, server host and log for creating a workspace, filled either by an
 * object initializer or through the four-argument constructor.
 */
using Logging;

namespace Workspace.Factory
{
    public class WorkspaceCreateDescriptor : IWorkspaceCreateDescriptor
    {
        public ILog ApplicationLog 
        {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public string Label {
            get;
            set;
        }

        public string ServerHostName
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves all four properties null until they are set, for example through an object
        /// initializer.
        /// </summary>
        public WorkspaceCreateDescriptor ()
        {
        }

        public WorkspaceCreateDescriptor (string label, string name, string serverHostName, ILog applicationLog)
        {
            Label = label;
            Name = name;
            ServerHostName = serverHostName;
            ApplicationLog = applicationLog;
        }
    }
}
