/*
 * Describes the About form; with no data, ContentEquals is true for any AboutFormInfo and false
 * otherwise.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class AboutFormInfo : FormInfo
    {
        public AboutFormInfo() : base(DorneVioForm.About)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is AboutFormInfo))
                return false;

            return true;
        }
    }
}
