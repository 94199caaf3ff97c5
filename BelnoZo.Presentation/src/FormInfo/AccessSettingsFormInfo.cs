/*
 * Carries the workspace that the access-settings form acts on. Two instances count as the same
 * content only when both are of this type and their workspaces are equal.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class AccessSettingsFormInfo:FormInfo
    {
        private Workspace _objWorkspace;
        public AccessSettingsFormInfo(Workspace pWorkspace) : base(DorneVioForm.AccessSettings)
        {
            _objWorkspace = pWorkspace;
        }
        public Workspace Workspace
        {
            get{return _objWorkspace;}
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            AccessSettingsFormInfo objInfo = pInfo as AccessSettingsFormInfo;
            if (objInfo == null)
            {
                return false;
            }
            // Calls Equals on this object's workspace, so a null workspace here throws.
            return _objWorkspace.Equals(objInfo._objWorkspace);
        }
    }
}
