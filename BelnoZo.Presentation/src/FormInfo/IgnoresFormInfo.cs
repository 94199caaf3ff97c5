/*
 * Carries the workspace whose ignores form is shown, and treats two such infos as the same form
 * when their workspaces are equal.
 */
using BelnoZo.Business;
using Utilities;

namespace BelnoZo.Presentation.FormInfo
{
    public class IgnoresFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public IgnoresFormInfo(Workspace pWorkspace) : base(DorneVioForm.Ignores)
        {
            _objWorkspace = pWorkspace;
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var info = pInfo as IgnoresFormInfo;

            if (info == null)
            {
                return false;
            }

            // Equality is whatever Workspace.Equals defines. Any other FormInfo type gives false,
            // and a null workspace in this info throws.
            return _objWorkspace.Equals(info._objWorkspace);
        }
    }
}
