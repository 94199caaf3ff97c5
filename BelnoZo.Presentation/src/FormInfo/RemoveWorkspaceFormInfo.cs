/*
 * Carries the workspace to be removed by the remove-workspace form.
 */
using BelnoZo.Business;


namespace BelnoZo.Presentation.FormInfo
{
    public class RemoveWorkspaceFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public RemoveWorkspaceFormInfo(Workspace pWorkspace) : base(DorneVioForm.RemoveWorkspace)
        {
            _objWorkspace = pWorkspace;
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            RemoveWorkspaceFormInfo info = pInfo as RemoveWorkspaceFormInfo;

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
