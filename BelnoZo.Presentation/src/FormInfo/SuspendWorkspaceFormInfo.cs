/*
 * Carries the workspace to be suspended by the suspend-workspace form.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class SuspendWorkspaceFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public SuspendWorkspaceFormInfo(Workspace pWorkspace) : base(DorneVioForm.SuspendWorkspace)
        {
            _objWorkspace = pWorkspace;
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            SuspendWorkspaceFormInfo info = pInfo as SuspendWorkspaceFormInfo;

            if (info == null)
            {
                return false;
            }

            // The same workspace by Workspace.Equals means the same form. Any other FormInfo type
            // gives false, and a null workspace in this info throws.
            return _objWorkspace.Equals(info._objWorkspace);
        }
    }
}
