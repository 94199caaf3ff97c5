/*
 * Identifies the reboot-required form, which carries no data: any two such infos are equal, and
 * other types are not.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class RebootRequiredFormInfo : FormInfo
    {
        public RebootRequiredFormInfo() : base(DorneVioForm.RebootRequired)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as RebootRequiredFormInfo) == null)
                return false;
            return true;
        }
    }
}
