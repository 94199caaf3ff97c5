using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Confirms that a workspace is to be suspended (068 SuspendWorkspaceController): the remove-workspace window under
    /// its own verb, its confirm button raising suspendWorkspaceClicked.
    /// </summary>
    public class SuspendWorkspace : RemoveWorkspace, ISuspendWorkspace
    {
        public SuspendWorkspace()
        {
            Verb = "Suspend";
            btnRemove.Content = Verb;
            removeWorkspaceClicked += () => suspendWorkspaceClicked?.Invoke();
        }

        public event ClickEventHandler suspendWorkspaceClicked;
    }
}
