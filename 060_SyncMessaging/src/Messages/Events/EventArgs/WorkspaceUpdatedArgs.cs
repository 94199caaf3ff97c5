using Messaging.Event.EventArgs;

namespace Sync.Messaging.Messages.Events.EventArgs
{
    /// <summary>
    /// The WorkspaceName property is never set by the constructor, which hands the name only to the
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

        }
    }
}
