/*
 * Describes the CreateWorkspace form without any data; ContentEquals is true for every
 * CreateWorkspaceFormInfo and false for other types or null.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class CreateWorkspaceFormInfo : FormInfo
    {
        public CreateWorkspaceFormInfo() : base(DorneVioForm.CreateWorkspace)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is CreateWorkspaceFormInfo))
                return false;
            return true;
        }
    }
}
