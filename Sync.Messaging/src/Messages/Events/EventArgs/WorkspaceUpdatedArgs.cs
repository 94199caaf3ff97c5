using Messaging.Event.EventArgs;

namespace Sync.Messaging.Messages.Events.EventArgs
{
    /// <summary>
    /// The WorkspaceName property is set by the constructor, which also hands the name to the
    /// base class.
    /// </summary>
    public class WorkspaceUpdatedArgs : MessageEventArgs
    {
        private string _strWorkspaceName;

        public string WorkspaceName
        {
            get { return _strWorkspaceName; }
            set { _strWorkspaceName = value; }
        }

        public WorkspaceUpdatedArgs(string workspaceName) : base(workspaceName)
        {
            _strWorkspaceName = workspaceName;
        }
    }
}
