/*
 * Describes the CloseWarning form, which holds no data, so its content equals any other
 * CloseWarningFormInfo instance and nothing else.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class CloseWarningFormInfo : FormInfo
    {
        public CloseWarningFormInfo() : base(DorneVioForm.CloseWarning)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is CloseWarningFormInfo))
                return false;
            return true;
        }
    }
}
