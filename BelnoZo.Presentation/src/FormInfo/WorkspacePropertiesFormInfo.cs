/*
 * Carries the workspace whose properties form is shown.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class WorkspacePropertiesFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public WorkspacePropertiesFormInfo(Workspace pWorkspace) : base(DorneVioForm.WorkspaceProperties)
        {
            _objWorkspace = pWorkspace;
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            WorkspacePropertiesFormInfo info = pInfo as WorkspacePropertiesFormInfo;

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
