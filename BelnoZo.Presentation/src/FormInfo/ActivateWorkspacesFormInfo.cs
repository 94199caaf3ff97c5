/*
 * Identifies the activate-workspaces form without carrying any data, so any two instances of this
 * type count as equal content.
 */
namespace BelnoZo.Presentation.FormInfo
{
    /// <summary>
    /// FormInfo For ActivateWorkspacesForm
    /// </summary>
    public class ActivateWorkspacesFormInfo:FormInfo
    {
        public ActivateWorkspacesFormInfo() : base(DorneVioForm.ActivateWorkspaces)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            ActivateWorkspacesFormInfo objInfo = pInfo as ActivateWorkspacesFormInfo;
            // Null, or any other FormInfo type, fails the as-cast and so is unequal.
            if (objInfo == null)
            {
                return false;
            }
            return true;
        }
    }
}
