/*
 * Identifies the status-icon form, which carries no data: any two such infos are equal, and other
 * types are not.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class StatusIconFormInfo : FormInfo
    {
        public StatusIconFormInfo() : base(DorneVioForm.StatusIcon)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as StatusIconFormInfo) == null)
                return false;
            return true;
        }
    }
}
